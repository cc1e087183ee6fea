/*
 * Coordinates pointer interaction for a scene. At Start it wires each child InteractableCollection
 * to its InteractableObject components. It keeps the list of objects that react to a camera shake,
 * and it turns an inventory item into a live dragged object. StartDraggingFromInventory prepares
 * the matching scene object from AssetBar and hands its collection to InputManager as the active
 * one. interactionCamera does all screen-to-world conversion, both here and in interactables that
 * reach it through the static instance.
 */
using System.Collections.Generic;
using Interfaces.Inventory;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Serialization;

namespace Interfaces.Interactable
{
    public class InteractionController : MonoBehaviour
    {
        public static InteractionController instance;

        public Camera interactionCamera;
        public Camera staticCamera;
        
        /// <summary>
        /// Collection being dragged from the inventory; set by StartDraggingFromInventory.
        /// </summary>
        private InteractableCollection activeInteractableCollection;
        private GameObject dragObject;
        
        private Vector3 tempPos;

        public List<InteractableCollection> shakeObjects;

        /// <summary>
        /// The instance and the shake list are set both here and again in Awake.
        /// </summary>
        public InteractionController()
        {
            instance = this;
            shakeObjects = new List<InteractableCollection>();
        }
        
        private void Awake()
        {
            instance = this;
            shakeObjects = new List<InteractableCollection>();
        }

        /// <summary>
        /// Empties the shake list, so registrations from earlier ShakeObjects are forgotten.
        /// </summary>
        public void Setup() {
            shakeObjects = new List<InteractableCollection>();
        }
        
        private void Start()
        {
            SetupInteractableCollections();
        }

        public void SetupInteractableCollections() {
            // Passing true includes inactive children, so hidden objects are wired before they are
            // ever enabled.
            var interactableCollections = transform.GetComponentsInChildren<InteractableCollection>(true);
            foreach (var col in interactableCollections)
            {
                col.GetInteractables();
            }
        }

        public void RegisterForShake(InteractableCollection collection) {
            shakeObjects.Add(collection);
        }

        public void CameraShaked() {
            for (int i = 0; i < shakeObjects.Count; i++)
            {
                // Each registered collection is expected to carry a ShakeObject, and the event
                // receives that component.
                InteractableObjectEvents.instance.objectShaken.Invoke(shakeObjects[i].GetComponent<ShakeObject>());
            }
        }

        public void StartDraggingFromInventory(InventoryObjectCollection inventoryObjectCollection)
        {
            // The dragged object is the scene object that AssetBar matches to the inventory item's
            // interactableName.
            dragObject = AssetBar.instance.GetAssetInInteractables(inventoryObjectCollection.interactableName).gameObject;
            // Scale resets to one, or to the item's fromAssetBarScale for a
            // DraggableInventoryObject: a scale of 0.5 gives (0.5, 0.5, 0.5).
            dragObject.transform.localScale = Vector3.one;
            
            if (inventoryObjectCollection.GetComponent<DraggableInventoryObject>())
            {
                dragObject.transform.localScale = Vector3.one * inventoryObjectCollection.GetComponent<DraggableInventoryObject>().fromAssetBarScale;
            } 
            
            InteractableCollection tempInteractableCollection = dragObject.GetComponent<InteractableCollection>();

            // Collect and click behaviour is switched off so the object only drags.
            if (dragObject.GetComponent<CollectableObject>() != null)
            {
                dragObject.GetComponent<CollectableObject>().isActive = false;
            }
            
            if (dragObject.GetComponent<ClickEventObject>() != null)
            {
                dragObject.GetComponent<ClickEventObject>().isActive = false;
            }
            

            // The first child is hidden and the second is shown, with all its sprites, inactive
            // ones too, given ZoomZoneController's default material.
            if (dragObject.transform.childCount > 0)
            {
                dragObject.transform.GetChild(0).gameObject.SetActive(false);
            }
            
            if (dragObject.transform.childCount > 1)
            {
                dragObject.transform.GetChild(1).gameObject.SetActive(true);
                var spriteRenderers = dragObject.transform.GetChild(1).GetComponentsInChildren<SpriteRenderer>(true);
                foreach (var t in spriteRenderers)
                {
                    t.material = ZoomZoneController.instance.defaultMaterial;
                }
            }

            // Only DraggableObject components are switched on; other interactables keep their
            // state.
            for (int i = 0; i < tempInteractableCollection.interactables.Length; i++)
            {
                if (tempInteractableCollection.interactables[i] is DraggableObject)
                {
                    tempInteractableCollection.interactables[i].isActive = true;
                }
            }
            
            // The object appears under the cursor and keeps its own z.
            Vector3 pos = interactionCamera.ScreenToWorldPoint(Input.mousePosition);
            dragObject.transform.position = new Vector3(pos.x, pos.y, dragObject.transform.position.z);
            
            activeInteractableCollection = dragObject.GetComponent<InteractableCollection>();

            dragObject.gameObject.SetActive(true);

            if (dragObject.GetComponent<Collider2D>() != null)
            {
                dragObject.GetComponent<Collider2D>().enabled = true;
            }
            
            // From here InputManager treats the dragged object's collection as the active one.
            InputManager.instance.SetActiveInteractableCollection(tempInteractableCollection);
        }

        /// <summary>
        /// A zero-direction ray tests the single world point under the screen position, returning
        /// the hit collider's collection or null.
        /// </summary>
        InteractableCollection RaycastInteractable(Vector3 pos)
        {
            RaycastHit2D hit = Physics2D.Raycast(interactionCamera.ScreenToWorldPoint(pos), Vector2.zero);
            
            if(hit.collider != null && hit.transform.GetComponent<InteractableCollection>() != null)
            {
                return hit.transform.GetComponent<InteractableCollection>();
            }

            return null;
        }
    }
    
}
