/*
 * Rotatable object that flies to a point: pressing creates an anchor at anchorPosition, releasing
 * detaches it and sets isFired, and Update moves the object toward the anchor at speed units per
 * second. The flight ends when the object comes close to the anchor or enters a TargetSpotObject
 * named targetId, and either way the anchor is destroyed.
 */
using Interfaces;
using Interfaces.Interactable;
using Spine.Unity;
using UnityEngine;

namespace Interfaces.Interactable
{
    public class TargetShootingObject : SimpleRotatableObject
    {
        public string targetId = "target";
        public Vector3 gravity = Vector3.zero;
        public Vector3 anchorPosition;
        public float speed;
        private Vector3 startingPosition;
        private Quaternion startingQuaternion;
        
        
        
        private bool isSet;
        private bool isFired = false;
        private Vector3 anchorDiff;

        GameObject anchor;

        private void OnEnable()
        {
            // The first enable records the pose; every later enable restores it, resetting the
            // object after a shot.
            if (!isSet)
            {
                startingPosition = transform.position;
                startingQuaternion = transform.rotation;
                isSet = true;
            }
            else
            {
                transform.position = startingPosition;
                transform.rotation = startingQuaternion;
            }
        }

        public override void MouseDown(Vector3 mousePosition)
        {
            base.MouseDown(mousePosition);
            anchor = new GameObject("anchor");
            anchor.transform.parent = transform;
            // anchorPosition is a world position, independent of where the object was pressed.
            anchor.transform.position = anchorPosition;
        }


        public override void MouseUp(Vector3 mousePosition)
        {
            base.MouseUp(mousePosition);
            // Detached so the anchor stays put while its former parent moves toward it.
            anchor.transform.parent = null;
            isFired = true;
            Debug.Log("Fire");

        }



        private void Update()
        {
            if (isFired)
            {
                transform.position = Vector3.MoveTowards(transform.position, anchor.transform.position,Time.deltaTime*speed);
                // A squared distance under 0.05 means within about 0.22 units.
                if (Vector3.SqrMagnitude(transform.position - anchor.transform.position) < 0.05f)
                {
                    isFired = false;
                    Destroy(anchor);
                }
            }
        }

        public override void OnEnterTriggerInteractable(InteractableCollection trigger)
        {
            base.OnEnterTriggerInteractable(trigger);
            Debug.Log("OnEnterTriggerInteractable: " + trigger.name);
            if (trigger.GetComponent<TargetSpotObject>() != null)
            {
                // Stops only for a TargetSpotObject whose name equals targetId.
                if (trigger.interactableName == targetId)
                {
                    isFired = false;
                    Destroy(anchor);
                }
            }

        }
    }

}
