/*
 * Animates a collected level object into the inventory bar. A click, unless a drop conflict holds
 * it back, is broadcast as both clicked and collected. MoveToAssetbar plays the collect sound,
 * reparents the object under the first holder, disables its collider and lifts its sprites into
 * the UI sorting layer. It then swaps the in-level graphics for the optional bar sprite and starts
 * a coroutine that grows the object, flies it to its bar slot and hides it. ShowInAssetbar does
 * the same setup without animation and adds the asset at once.
 */
using System.Collections;
using System.Collections.Generic;
using Interfaces.Inventory;
using UnityEngine;

namespace Interfaces.Interactable {
    public class CollectableObject : ClickableObject {
        private Vector3 originalScale;
        private Vector3 targetPosition;
        private Vector3 startPosition;
        private GameObject graphics;
        private GameObject ToAssetbarSprite;
        private float moveSpeed = 2.3f;

        public float toAssetBarScale = 2;
        public bool overrideCollectSound;
        public SoundItem overrideSound;

        public override void InteractableClicked () {
            // A drop conflict holds back the click and the collection alike.
            if (CheckDropClickConflict ()) {
                return;
            }
            base.InteractableClicked ();
            InteractableObjectEvents.instance.interactableCollected.Invoke (this);
        }

        public void AutoCollect(){
            this.gameObject.SetActive(true);
            this.MoveToAssetbar();
        }

        /// <summary>
        /// The first child is taken as the in-level graphics and an optional second child as the
        /// sprite shown in flight; SetGraphics and SetAssetbarSprite can replace either one.
        /// </summary>
        void Start () {
            graphics = transform.GetChild (0).gameObject;
            if (transform.childCount > 1) {
                ToAssetbarSprite = transform.GetChild (1).gameObject;
            }
        }

        public void SetGraphics (GameObject obj) {
            graphics = obj;
        }

        public void SetAssetbarSprite (GameObject obj) {
            ToAssetbarSprite = obj;
        }

        public void MoveToAssetbar () {

            if (SoundManager.instance != null) {
                if (overrideCollectSound) {
                    SoundManager.instance.PlaySound (overrideSound);
                } else {
                    SoundManager.instance.PlaySound (SoundItem.CollectSound);
                }
            }

            this.originalScale = transform.localScale;
            transform.parent = LevelManager.instance.holders[0].transform;

            GetComponent<BoxCollider2D>().enabled = false;

            // The true argument includes inactive children, so the bar sprite switched on below is
            // raised above the level art too.
            foreach (SpriteRenderer spriteRenderer in GetComponentsInChildren<SpriteRenderer> (true)) {
                spriteRenderer.sortingOrder += 110;
                spriteRenderer.sortingLayerName = "UI";
            }


            startPosition = transform.position;

            targetPosition = AssetBar.instance.GetPos(this.gameObject);

            // With no amount, this marks the bar entry complete only if its count is already at
            // zero or below; otherwise it just refreshes the parent counter.
            AssetBar.instance.GetAssetInAssetbar (this.gameObject).GetComponent<InventoryObjectCollection> ().SetCompleteIndex ();
            if (graphics != null) {
                graphics.SetActive (false);
            }
            if (ToAssetbarSprite != null) {
                ToAssetbarSprite.SetActive (true);
            }

            StartCoroutine ("ScaleUpAndMoveToAssetbar");
            isActive = false;
        }

        public void ShowInAssetbar () {

            transform.parent = LevelManager.instance.holders[0].transform;

            GetComponent<BoxCollider2D>().enabled = false;

            foreach (SpriteRenderer spriteRenderer in GetComponentsInChildren<SpriteRenderer> (true)) {
                spriteRenderer.sortingOrder += 110;
                spriteRenderer.sortingLayerName = "UI";
            }

            AssetBar.instance.GetAssetInAssetbar (this.gameObject).GetComponent<InventoryObjectCollection> ().SetCompleteIndex ();
            if (graphics != null) {
                graphics.SetActive (false);
            }
            AssetBar.instance.AddAsset (this.gameObject);

            isActive = false;
        }

        /// <summary>
        /// In the first phase the object grows from originalScale to toAssetBarScale times it. With
        /// moveSpeed 2.3 the step is 3.795 per second of frame time, so this takes about 0.26 s.
        /// </summary>
        IEnumerator ScaleUpAndMoveToAssetbar () {

            Vector3 toScaleUp = toAssetBarScale * originalScale;
            float lerpValue = 0;
            while (lerpValue <= 1) {
                this.transform.localScale = Vector3.Lerp (originalScale, toScaleUp, lerpValue);
                lerpValue += 1.65f * moveSpeed * Time.deltaTime;
                yield return null;
            }


            lerpValue = 0;
            bool done = false;
            Vector3 currentScale = this.transform.localScale;
            float distanceToTarget = Vector3.Distance (startPosition, targetPosition);
            // Farther targets fly slower: a distance of 40 gives 2.3 minus 1, which is 1.3 per
            // second, about 0.77 s for the flight.
            float realMovementSpeed = moveSpeed - (distanceToTarget / 40);
            while (lerpValue <= 1) {
                targetPosition = AssetBar.instance.GetPos(this.gameObject);
                this.transform.position = Vector3.Lerp (startPosition, targetPosition, lerpValue);
                transform.localScale = Vector3.Lerp (currentScale, currentScale - new Vector3 (0.3f, 0.3f, 0.3f), lerpValue);
                // The asset is added to the bar once, at 70 percent of the flight, before the
                // object arrives.
                if (!done && lerpValue > 0.7f) {
                    AssetBar.instance.AddAsset (this.gameObject);
                    done = true;
                }
                lerpValue += realMovementSpeed * Time.deltaTime;
                yield return null;
            }
            // The loop exits only after lerpValue passes 1, so the end position and scale are set
            // exactly here before the object is hidden.
            this.transform.position = targetPosition;
            this.transform.localScale = originalScale * toAssetBarScale;
            this.gameObject.SetActive (false);
        }

        /// <summary>
        /// Moves the target up 1.9 units per step, capped at y 2.8; for example, from y 0 with
        /// times 2 it would reach 3.8 and is clamped to 2.8.
        /// </summary>
        public void fixTargetPosition(int times) {
            targetPosition += new Vector3(0, 1.9f * times, 0);
            if (targetPosition.y > 2.8f) {
                targetPosition = new Vector3(targetPosition.x, 2.8f, targetPosition.z);
            }
        }
    }
}
