/*
 * Tracks one inventory bar entry: how many pieces remain before it is complete, whether it has
 * been collected, and its link to a parent entry that counts its children. completeIndex counts
 * down as pieces arrive through AddAmount. At zero or below the entry turns complete and, if it
 * has no parent, reenables its InventoryObject handlers. Child entries forward collection and
 * amounts to the parent, whose counter shows collected over maximum.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Interfaces.Inventory {
    public class InventoryObjectCollection : MonoBehaviour {

        [ReadOnly] public string interactableName;
        /// <summary>
        /// This is the number of pieces still needed; 1 means a single piece completes the entry.
        /// </summary>
        [ReadOnly] public int completeIndex = 1;
        [ReadOnly] public bool hasCounter;
        [HideInInspector] public Text amountText;
        [HideInInspector] public GameObject mainCraftingObjectIndicator;
        [HideInInspector] public InventoryObject[] inventoryObjects;
        [HideInInspector] private InventoryObjectCollection assetParent;

        private bool complete;
        private bool collected;
        private int maxAmount = 1;

        void OnEnable () {
            SetCompleteIndex ();
            if (HintHandController.instance != null) {
                HintHandController.instance.AddInventoryCollection (this);
            }
        }
        void Start () {
            // Registers again in case OnEnable found no controller, and checks Contains so the
            // entry is not added twice.
            if (HintHandController.instance != null && !HintHandController.instance.inventoryCollections.Contains (this)) {
                HintHandController.instance.AddInventoryCollection (this);
            }
            if (mainCraftingObjectIndicator != null)
                Invoke ("SetMainCraftObjectDelay", 0.2f);
        }

        void SetMainCraftObjectDelay () {
            mainCraftingObjectIndicator.SetActive (ZoomZoneController.instance.CheckIfCraftingAsset (interactableName) && this.completeIndex > 0);
        }

        void OnDisable () {
            if (HintHandController.instance != null) {
                HintHandController.instance.RemoveInventoryCollection (this);
            }
        }

        public bool isCollected () {
            return collected;
        }

        public bool isComplete () {
            return complete;
        }

        public bool hasParent () {
            return assetParent;
        }

        /// <summary>
        /// The amount is added, so callers pass negative values to count down. An entry already at
        /// zero or below is only marked complete again. For example, completeIndex 2 with amount -1
        /// gives 1, and a second -1 gives 0 and completes it.
        /// </summary>
        public void SetCompleteIndex (int amount = 0) {
            if (completeIndex <= 0) {
                SetAssetComplete ();
                return;
            }
            completeIndex += amount;
            if (this.completeIndex <= 0) {
                SetAssetComplete ();
                // The crafting event fires only when a zone is open and the last zone in the
                // controller's list is a crafting object.
                if (ZoomZoneController.instance.isSomethingOpened () && ZoomZoneController.instance.zoomZones[ZoomZoneController.instance.zoomZones.Count - 1].craftingObject) {
                    Interactable.InteractableObjectEvents.instance.assetCrafted.Invoke (this);
                }
            }

            // Only entries without a zoom zone of their own name refresh their parent's counter.
            if (!ZoomZoneController.instance.GetZoomZone (this.interactableName)) {
                isCountable ();
            }

        }

        private void SetAssetComplete () {
            complete = true;
            if (!hasParent ()) {
                foreach (var item in inventoryObjects) {
                    item.isAcitve = true;
                }
            }
        }

        /// <summary>
        /// Fills inventoryObjects, the list SetAssetComplete reenables. A child entry switches off
        /// its selectable and draggable handlers, and because it has a parent, SetAssetComplete
        /// never turns them back on.
        /// </summary>
        public void CheckParent () {
            inventoryObjects = this.GetComponents<InventoryObject> ();
            if (transform.parent.GetComponent<InventoryObjectCollection> () != null) {
                assetParent = transform.parent.GetComponent<InventoryObjectCollection> ();
                if (this.GetComponent<SelectableInventoryObject> () != null) {
                    this.GetComponent<SelectableInventoryObject> ().isAcitve = false;
                }

                if (this.GetComponent<DraggableInventoryObject> () != null) {
                    this.GetComponent<DraggableInventoryObject> ().isAcitve = false;
                }
            }
        }

        public void Collect (bool b = true) {
            if (hasParent ()) {
                assetParent.Collect (b);
            }
            collected = b;
        }

        private void isCountable () {
            if (assetParent != null && assetParent.hasCounter) {
                assetParent.InvokeSetTextWithDelay ();
            }
        }

        public void InvokeSetTextWithDelay () {
            Invoke ("SetText", 0.2f);
        }

        public void AddAmount (int index = 0) {
            if (hasParent ()) {
                gameObject.SetActive (true);
                assetParent.AddAmount (1);
                isCountable ();
            } else {
                // For the first piece of a hidden entry, maxAmount is fixed at the current
                // completeIndex and the images under the first child are made fully transparent
                // before the appear animation plays. Later pieces only play the add animation.
                if (!this.gameObject.activeSelf) {
                    this.gameObject.SetActive (true);
                    maxAmount = completeIndex;
                    foreach (Image image in this.transform.GetChild (0).GetComponentsInChildren<Image> ()) {
                        Color temp = image.color;
                        temp.a = 0;
                        image.color = temp;
                    }

                    this.GetComponent<Animator> ().Play ("AssetAppear", -1, 0);
                } else {
                    this.GetComponent<Animator> ().Play ("AddAmount", -1, 0);
                }

                SetCompleteIndex (-index);
            }
        }

        private void SetText () {
            amountText.gameObject.SetActive (true);
            // Shows collected over total: with maxAmount 3 and completeIndex 1 it reads 2/3.
            amountText.text = (maxAmount - this.completeIndex).ToString () + "/" + maxAmount.ToString ();
        }

        public InventoryObjectCollection GetParent () {
            return assetParent;
        }

        public string GetInteractableName () {
            return GetComponent<InventoryObjectCollection> ().interactableName;
        }
    }
}
