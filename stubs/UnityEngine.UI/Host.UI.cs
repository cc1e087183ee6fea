// Host controls for the UI and EventSystems stand-ins (not a Unity API), written for this project: a UI click on a
// GameObject as Unity's input module delivers it, and whether the pointer is over UI.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UnityStandIn
{
    public static partial class Host
    {
        /// <summary>What EventSystem.IsPointerOverGameObject answers (false until set; Reset clears it).</summary>
        public static bool PointerOverUI
        {
            get => EventSystem.s_PointerOverUI;
            set => EventSystem.s_PointerOverUI = value;
        }

        /// <summary>
        /// Clicks go with the left button, as the input module does: pointer down goes to the first object from go up
        /// its parents with an IPointerDownHandler (else the click handler's object), pointer up to that object, and
        /// the click to it when it is also the first IPointerClickHandler object above go. A Button there invokes
        /// onClick when it is active and interactable. Returns whether a handler took the click (a Button only when
        /// it was interactable); false for a missing or inactive object.
        /// </summary>
        public static bool ClickButton(GameObject go)
        {
            if (go == null || !go.activeInHierarchy)
            {
                return false;
            }
            PointerEventData data = new PointerEventData(EventSystem.current)
            {
                button = PointerEventData.InputButton.Left,
                position = go.transform.position
            };
            bool taken = false;
            GameObject clickTarget = HandlerObject<IPointerClickHandler>(go);
            GameObject pressed = HandlerObject<IPointerDownHandler>(go);
            if (pressed != null)
            {
                taken |= Execute<IPointerDownHandler>(pressed, h => h.OnPointerDown(data));
            }
            else
            {
                pressed = clickTarget;
            }
            if (pressed == null)
            {
                return false;
            }
            taken |= Execute<IPointerUpHandler>(pressed, h => h.OnPointerUp(data));
            if (pressed == clickTarget)
            {
                taken |= Execute<IPointerClickHandler>(pressed, h => h.OnPointerClick(data));
            }
            return taken;
        }

        /// <summary>The first GameObject from go up its parents with an active and enabled handler of type T.</summary>
        static GameObject HandlerObject<T>(GameObject go) where T : class
        {
            for (Transform t = go.transform; t != null; t = t.parent)
            {
                if (Handlers<T>(t.gameObject).Count > 0)
                {
                    return t.gameObject;
                }
            }
            return null;
        }

        static List<T> Handlers<T>(GameObject go) where T : class
        {
            List<T> result = new List<T>();
            foreach (Component c in go.GetComponents<Component>())
            {
                if (c is T h && (!(c is Behaviour b) || b.isActiveAndEnabled))
                {
                    result.Add(h);
                }
            }
            return result;
        }

        /// <summary>Sends the event to every handler on go; true when one that takes input received it.</summary>
        static bool Execute<T>(GameObject go, Action<T> send) where T : class
        {
            bool taken = false;
            foreach (T h in Handlers<T>(go))
            {
                if (!(h is Behaviour b) || b.isActiveAndEnabled)
                {
                    send(h);
                    taken |= !(h is Selectable s) || s.IsInteractable();
                }
            }
            return taken;
        }
    }
}
