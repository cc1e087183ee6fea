/*
 * Names an interactable, gathers the InteractableObject components on the same GameObject, and
 * keeps it registered with HintHandController while enabled. Only objects with a Collider2D or a
 * Keypad are registered.
 */
using UnityEngine;

namespace Interfaces.Interactable
{
    public class InteractableCollection : MonoBehaviour
    {
        [ReadOnly]
        public string interactableName;

        [HideInInspector]
        public InteractableObject[] interactables;

        /// <summary>
        /// Called by InteractionController at startup for every child collection, inactive ones
        /// included.
        /// </summary>
        public void GetInteractables()
        {
            interactables = GetComponents<InteractableObject>();
        }

        void OnEnable()
        {
            if (HintHandController.instance != null)
            {
                if (!this.GetComponent<Collider2D>() && this.GetComponent<Keypad>() == null)
                {
                    return;
                }
                HintHandController.instance.AddInteractableCollection(this);
            }
        }

        void Start()
        {
            // Covers a collection whose OnEnable ran while HintHandController had no instance yet;
            // the Contains check prevents a second registration.
            if ((HintHandController.instance != null) && (!HintHandController.instance.interactableCollections.Contains(this)))
            {
                if (!this.GetComponent<Collider2D>() && this.GetComponent<Keypad>() == null)
                {
                    return;
                }

                HintHandController.instance.AddInteractableCollection(this);
            }
        }

        void OnDisable()
        {
            // Unregisters on disable, so a hidden object drops out of HintHandController until it
            // is enabled again.
            if (HintHandController.instance != null)
            {
                HintHandController.instance.RemoveInteractableCollection(this);
            }
        }
    }
}
