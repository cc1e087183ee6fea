/*
 * Pointer-driven object that marks a swipe as started on mouse down, records where it began in
 * world space, and clears the flag on mouse up; drag only logs.
 */
using System;
using Interfaces.Interactable;
using UnityEngine;
using Interfaces;
using Random = UnityEngine.Random;

namespace Interfaces.Interactable
{
    public class SwipeObject : InteractableObject
    {
        private bool startedSwipe;

        private Vector3 mouseStartPosition;

        public override void MouseDown(Vector3 mousePosition)
        {
            base.MouseDown(mousePosition);
            Debug.Log("MouseDown");
            startedSwipe = true;
            // Converts the screen position with the shared InteractionController camera, so that
            // singleton must exist before any press.
            mouseStartPosition = InteractionController.instance.interactionCamera.ScreenToWorldPoint(mousePosition);                
        }

        public override void MouseDrag(Vector3 mousePosition)
        {
            base.MouseDrag(mousePosition);
            Debug.Log("MouseDrag");
        }

        public override void MouseUp(Vector3 mousePosition)
        {
            base.MouseUp(mousePosition);
            startedSwipe = false;
            Debug.Log("MouseUp");
        }

        void ObjectSwiped()
        {
        }
    }
}
