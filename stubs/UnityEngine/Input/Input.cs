// Stand-in for UnityEngine.Input, KeyCode, Touch and TouchPhase, written for this project (not Unity's code).
// The host feeds pointer, buttons, keys, scroll and touches through UnityStandIn.Host. What the game reads is taken
// once per frame in Host.FrameStarted, so GetMouseButtonDown/Up and GetKeyDown/Up are true only on the frame of the
// transition. Presses and releases are queued: each frame applies at most one queued transition per button or key,
// so a press and a release fed before the same Step still give a Down frame and then an Up frame.
using System;
using System.Collections.Generic;
using UnityStandIn;

namespace UnityEngine
{
    /// <summary>Only the keys the game reads (values as Unity's).</summary>
    public enum KeyCode
    {
        None = 0,
        Escape = 27,
        Space = 32,
        A = 97,
        B = 98,
        E = 101,
        F = 102,
        T = 116
    }

    public enum TouchPhase
    {
        Began,
        Moved,
        Stationary,
        Ended,
        Canceled
    }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public TouchPhase phase { get; set; }
    }

    public static class Input
    {
        // Unity's default input settings scale mouse movement and the wheel by 0.1 for GetAxis.
        const float AxisSensitivity = 0.1f;

        struct Transition
        {
            public int key;
            public bool press;
            public Vector3 pointer;
        }

        static readonly List<Transition> s_Queue = new List<Transition>();
        static readonly HashSet<int> s_Held = new HashSet<int>();
        static readonly HashSet<int> s_Down = new HashSet<int>();
        static readonly HashSet<int> s_Up = new HashSet<int>();
        static Vector3 s_FedPointer, s_Pointer, s_PrevPointer;
        static float s_FedScroll, s_Scroll;
        static Touch[] s_FedTouches = new Touch[0], s_Touches = new Touch[0];

        static Input()
        {
            Host.FrameStarted += OnFrameStarted;
            Host.Resetting += Clear;
        }

        // Mouse buttons share the key tables under negative ids.
        static int MouseKey(int button) => -1 - button;

        public static Vector3 mousePosition => s_Pointer;

        public static Vector2 mouseScrollDelta => new Vector2(0f, s_Scroll);

        public static int touchCount => s_Touches.Length;

        public static Touch GetTouch(int index) => s_Touches[index];

        public static bool GetMouseButton(int button) => s_Held.Contains(MouseKey(button));

        public static bool GetMouseButtonDown(int button) => s_Down.Contains(MouseKey(button));

        public static bool GetMouseButtonUp(int button) => s_Up.Contains(MouseKey(button));

        public static bool GetKey(KeyCode key) => s_Held.Contains((int)key);

        public static bool GetKeyDown(KeyCode key) => s_Down.Contains((int)key);

        public static bool GetKeyUp(KeyCode key) => s_Up.Contains((int)key);

        /// <summary>"Mouse X"/"Mouse Y": pointer movement since the last frame in pixels * 0.1; "Mouse ScrollWheel": wheel * 0.1.</summary>
        public static float GetAxis(string axisName)
        {
            switch (axisName)
            {
                case "Mouse X": return (s_Pointer.x - s_PrevPointer.x) * AxisSensitivity;
                case "Mouse Y": return (s_Pointer.y - s_PrevPointer.y) * AxisSensitivity;
                case "Mouse ScrollWheel": return s_Scroll * AxisSensitivity;
                default: throw new ArgumentException("Input Axis " + axisName + " is not setup.");
            }
        }

        internal static void FeedPointer(Vector2 screenPos) => s_FedPointer = screenPos;

        internal static void FeedMouse(int button, bool press) => Feed(MouseKey(button), press);

        internal static void FeedKey(KeyCode key, bool press) => Feed((int)key, press);

        internal static void FeedScroll(float delta) => s_FedScroll += delta;

        internal static void FeedTouches(Touch[] touches) => s_FedTouches = touches ?? new Touch[0];

        static void Feed(int key, bool press)
        {
            s_Queue.Add(new Transition { key = key, press = press, pointer = s_FedPointer });
        }

        /// <summary>
        /// Applies the first queued transition of each key. The pointer of the frame is the one fed with the last mouse
        /// transition applied now, otherwise the latest fed pointer. Then the OnMouse* messages are sent.
        /// </summary>
        static void OnFrameStarted()
        {
            s_Down.Clear();
            s_Up.Clear();
            s_PrevPointer = s_Pointer;
            Vector3 pointer = s_FedPointer;
            var used = new HashSet<int>();
            for (int i = 0; i < s_Queue.Count; i++)
            {
                Transition t = s_Queue[i];
                if (!used.Add(t.key))
                {
                    continue;
                }
                s_Queue.RemoveAt(i--);
                if (t.press ? s_Held.Add(t.key) : s_Held.Remove(t.key))
                {
                    (t.press ? s_Down : s_Up).Add(t.key);
                }
                if (t.key < 0)
                {
                    pointer = t.pointer;
                }
            }
            s_Pointer = pointer;
            s_Scroll = s_FedScroll;
            s_FedScroll = 0f;
            s_Touches = s_FedTouches;
            MouseEvents.Send();
        }

        static void Clear()
        {
            s_Queue.Clear();
            s_Held.Clear();
            s_Down.Clear();
            s_Up.Clear();
            s_FedPointer = s_Pointer = s_PrevPointer = Vector3.zero;
            s_FedScroll = s_Scroll = 0f;
            s_FedTouches = s_Touches = new Touch[0];
        }
    }
}
