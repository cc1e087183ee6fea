// Host controls for the input and 2D physics stand-ins (pointer, buttons, keys, wheel, touches, layer names, clicks),
// written for this project; no game file uses them.
using System;
using UnityEngine;

namespace UnityStandIn
{
    public static partial class Host
    {
        /// <summary>Moves the pointer (screen pixels, origin bottom-left); the game sees it from the next frame.</summary>
        public static void SetPointer(Vector2 screenPos) => UnityEngine.Input.FeedPointer(screenPos);

        /// <summary>Queues a press of the mouse button at the current pointer; applied at the next frame with no transition of that button yet.</summary>
        public static void PointerDown(int button = 0) => UnityEngine.Input.FeedMouse(button, true);

        public static void PointerUp(int button = 0) => UnityEngine.Input.FeedMouse(button, false);

        public static void KeyDown(KeyCode key) => UnityEngine.Input.FeedKey(key, true);

        public static void KeyUp(KeyCode key) => UnityEngine.Input.FeedKey(key, false);

        /// <summary>Wheel ticks for the next frame only (Input.mouseScrollDelta.y; GetAxis("Mouse ScrollWheel") is 0.1 of it).</summary>
        public static void Scroll(float delta) => UnityEngine.Input.FeedScroll(delta);

        /// <summary>The touches the game sees from the next frame on, until set again (phases are not advanced).</summary>
        public static void SetTouches(params Touch[] touches) => UnityEngine.Input.FeedTouches(touches);

        /// <summary>Names a layer for LayerMask.NameToLayer / GetMask.</summary>
        public static void SetLayerName(int layer, string name) => LayerMask.SetName(layer, name);

        /// <summary>The screen point (z = depth in front of the camera) of a world point through Camera.main.</summary>
        public static Vector3 ScreenPointOf(Vector3 worldPos)
        {
            Camera cam = Camera.main;
            if (cam == null)
            {
                throw new InvalidOperationException("No Camera.main (an enabled Camera on an active object tagged MainCamera).");
            }
            return cam.WorldToScreenPoint(worldPos);
        }

        /// <summary>Pointer over the world point, press, one frame, release, one frame.</summary>
        public static void ClickWorld(Vector3 worldPos)
        {
            SetPointer(ScreenPointOf(worldPos));
            PointerDown(0);
            Step();
            PointerUp(0);
            Step();
        }

        /// <summary>ClickWorld at the centre of the bounds of the object's Collider2D.</summary>
        public static void ClickObject(GameObject go)
        {
            Collider2D collider = go.GetComponent<Collider2D>();
            if (collider == null)
            {
                throw new InvalidOperationException(go.name + " has no Collider2D to click.");
            }
            ClickWorld(collider.bounds.center);
        }
    }
}
