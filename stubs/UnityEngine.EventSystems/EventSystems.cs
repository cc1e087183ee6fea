// Stand-in for UnityEngine.EventSystems (UIBehaviour, EventSystem, BaseEventData, PointerEventData, RaycastResult,
// the pointer handler interfaces), written for this project; not Unity's code. EventSystem.current is the first
// enabled EventSystem; IsPointerOverGameObject gives what the host set (UnityStandIn.Host.PointerOverUI, false by
// default). UnityStandIn.Host.ClickButton delivers pointer down, up and click to handlers as the input module does.
using System.Collections.Generic;
using UnityStandIn;

namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour
    {
        public virtual bool IsActive() => isActiveAndEnabled;
    }

    public class EventSystem : UIBehaviour
    {
        static readonly List<EventSystem> s_Systems = new List<EventSystem>();
        static EventSystem s_Current;
        internal static bool s_PointerOverUI;

        static EventSystem()
        {
            Host.Resetting += () =>
            {
                s_Systems.Clear();
                s_Current = null;
                s_PointerOverUI = false;
            };
        }

        public static EventSystem current
        {
            get => s_Current != null ? s_Current : null;
            set => s_Current = value;
        }

        public bool IsPointerOverGameObject() => s_PointerOverUI;

        void OnEnable()
        {
            s_Systems.Add(this);
            if (s_Current == null)
            {
                s_Current = this;
            }
        }

        void OnDisable()
        {
            s_Systems.Remove(this);
            if (s_Current == this)
            {
                s_Systems.RemoveAll(s => s == null);
                s_Current = s_Systems.Count > 0 ? s_Systems[0] : null;
            }
        }
    }

    public class BaseEventData
    {
        /// <summary>
        /// The event system argument is dropped here, while Unity's BaseEventData keeps it and
        /// reads currentInputModule and selectedObject through it.
        /// </summary>
        public BaseEventData(EventSystem eventSystem)
        {
        }
    }

    public class PointerEventData : BaseEventData
    {
        public enum InputButton
        {
            Left = 0,
            Right = 1,
            Middle = 2
        }

        public PointerEventData(EventSystem eventSystem) : base(eventSystem)
        {
        }

        public Vector2 position { get; set; }

        public InputButton button { get; set; }
    }

    public struct RaycastResult
    {
        public GameObject gameObject { get; set; }
    }

    public interface IEventSystemHandler
    {
    }

    public interface IPointerDownHandler : IEventSystemHandler
    {
        void OnPointerDown(PointerEventData eventData);
    }

    public interface IPointerUpHandler : IEventSystemHandler
    {
        void OnPointerUp(PointerEventData eventData);
    }

    public interface IPointerClickHandler : IEventSystemHandler
    {
        void OnPointerClick(PointerEventData eventData);
    }
}
