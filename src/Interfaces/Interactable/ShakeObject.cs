/*
 * Marks an object as shakeable: at Start its collection registers with InteractionController,
 * whose CameraShaked raises objectShaken with this component.
 */
using UnityEngine;

namespace Interfaces.Interactable
{
    public class ShakeObject : InteractableObject
    {
        private void Start() {
            InteractionController.instance.RegisterForShake(GetComponent<InteractableCollection>());
        }

        public void Shake() {
            Debug.Log("shake interactable");
        }
    }
}
