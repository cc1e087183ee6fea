/*
 * Describes one reaction step set up in the inspector. It holds a type selector plus one settings
 * object per kind of action, and PerformAction uses only the one that matches the type. The
 * reaction id is passed on to the animation, toggle, event and custom animation kinds. Sending a
 * message looks up a scene object by name, calls SendMessage on it, and skips quietly when no
 * object has that name.
 */
using System;
using UnityEngine;

namespace Interfaces.InteractableEvents._Events.ActionsToPerform {

    /// <summary>
    /// Being Serializable lets Unity store this, with all its settings objects, inline in the
    /// inspector of whatever holds it.
    /// </summary>
    [Serializable]
    public class ActionToPerform {
        public enum ActionToPerformTypes {
            ToggleGameObject,
            PlayAnimation,
            ExecuteEvent,
            SendMessage,
            PlaySound,
            BlockClick,
            CustomAction,
            CustomAnimation

        }

        public ActionToPerform.ActionToPerformTypes type;
        public string reactionId;
        public AnimationToPerform animationToPerform;
        public ToggleToPerform toggleToPerform;
        public EventToPerform eventToPerform;
        public SendMessageToPerform messageToPerform;
        public SoundToPerform soundToPerform;
        public BlockClickToPerform blockClickToPerform;
        public CustomAction customActionToPerform;
        public CustomAnimation customAnimationToPerform;

        /// <summary>
        /// Each settings field is read only for its own type, so the others can keep their
        /// defaults. CustomAction triggers no call, and an enum value outside the listed ones
        /// throws ArgumentOutOfRangeException.
        /// </summary>
        public void PerformAction () {
            switch (this.type) {
                case ActionToPerformTypes.PlayAnimation:
                    this.animationToPerform.PerformAnimation (reactionId);
                    break;
                case ActionToPerformTypes.ToggleGameObject:
                    this.toggleToPerform.PerformToggle (reactionId);
                    break;
                case ActionToPerformTypes.ExecuteEvent:
                    this.eventToPerform.PerformEvent (reactionId);
                    break;
                case ActionToPerformTypes.SendMessage:
                    this.messageToPerform.PerformSend ();
                    break;
                case ActionToPerformTypes.PlaySound:
                    this.soundToPerform.PerformSound ();
                    break;
                case ActionToPerformTypes.BlockClick:
                    this.blockClickToPerform.PerformBlock ();
                    break;
                case ActionToPerformTypes.CustomAction:
                    break;
                case ActionToPerformTypes.CustomAnimation:
                    this.customAnimationToPerform.PerformAnimation (this.reactionId);
                    break;
                default:
                    throw new ArgumentOutOfRangeException ();
            }
        }
    }

    [Serializable]
    public class AnimationToPerform {
        public enum AnimParameterType {
            Trigger,
            Bool,
            Integer,
            Float
        }

        public void PerformAnimation (string reactionId) {

        }
    }

    [Serializable]
    public class ToggleToPerform {
        public string objectToToggle;

        public void PerformToggle (string reactionId) {

        }
    }

    [Serializable]
    public class EventToPerform {
        public void PerformEvent (string reactionId) {

        }
    }

    /// <summary>
    /// Both fields are names. objectToSendTo is matched with GameObject.Find, which finds only
    /// active objects, and messageToSend is the method name that SendMessage calls on that object's
    /// components.
    /// </summary>
    [Serializable]
    public class SendMessageToPerform {
        public string objectToSendTo;
        public string messageToSend;


        public void PerformSend () {
            if (GameObject.Find (this.objectToSendTo) != null) {
                GameObject.Find (this.objectToSendTo).SendMessage (this.messageToSend);
            }
        }
    }

    [Serializable]
    public class SoundToPerform {
        public SoundItem soundItem;
        public float delay;

        public void PerformSound () {

        }
    }

    [Serializable]
    public class BlockClickToPerform {
        public float blockDuration;

        public void PerformBlock () {

        }
    }

    [Serializable]
    public class CustomAction {
        public GameObject targetObject;

    }

    [Serializable]
    public class CustomAnimation {
        public void PerformAnimation (string reactionId) {

        }
    }

}
