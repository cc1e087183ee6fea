using System;
using System.Collections.Generic;

using System.Reflection;

namespace IngameDebugConsole
{
    /// <summary>
    /// Fixed-capacity ring. Once full, each Add overwrites the oldest element, and index 0 is
    /// always the oldest element kept.
    /// </summary>
    public class CircularBuffer<T>
    {
        private T[] arr; // underlying array
        private int startIndex; // index of too-old-to-keep element
        public int Count { get; private set; }

        /// <summary>
        /// Not checked against Count. With capacity 4 after six adds, startIndex is 2 and [0] reads
        /// arr[2], the oldest element kept.
        /// </summary>
        public T this[int index] { get { return arr[(startIndex + index) % arr.Length]; } }

        public CircularBuffer(int capacity)
        {
            arr = new T[capacity];
        }

        public void Add(T value)
        {
            if (Count < arr.Length) // if there's room for more,
                arr[Count++] = value; // store element
            else // otherwise,
            {
                arr[startIndex] = value; // store new element at start
                if (++startIndex >= arr.Length) // and increment start
                    startIndex = 0;    // wrap start pointer around if neccessary
            }
        }
    }

    // Note: if old values (elements at lower indices) are retained and never removed,
    // there won't be any benefit from dynamic resizing other than using a resizing array
    // instead of List<T>!
    public class DynamicCircularBuffer<T>
    {
        private T[] arr; // underlying array
        private int startIndex; // currently used to represent index of first element to retrieve

        public int Count { get; private set; }

        public T this[int index] { get { return arr[(startIndex + index) % arr.Length]; } set { arr[(startIndex + index) % arr.Length] = value; } }

        /// <summary>
        /// A capacity of 0 is allowed; the first Add grows it to 2.
        /// </summary>
        public DynamicCircularBuffer(int initialCapacity = 2) { arr = new T[initialCapacity]; }

        /// <summary>
        /// Doubles the array when full, keeping elements in logical order.
        /// </summary>
        public void Add(T value)
        {
            if (Count >= arr.Length)
            {
                int oldLength = arr.Length;
                int newLength = oldLength > 0 ? oldLength * 2 : 2;

                Array.Resize(ref arr, newLength);

                // When wrapped, the logical order is arr[startIndex..oldLength-1] followed by
                // arr[0..startIndex-1]. The shorter run is moved. With oldLength 8 and startIndex
                // 3, arr[0..2] moves to arr[8..10]. With startIndex 6, arr[6..7] moves to
                // arr[14..15] and startIndex becomes 14.
                if (startIndex > 0)
                {
                    // If the part to be shifted due to resize is shorter
                    if (startIndex <= (oldLength - 1) / 2)
                    {
                        for (int i = 0; i < startIndex; i++) { arr[i + oldLength] = arr[i]; }
                    }
                    else
                    {
                        int offset = newLength - oldLength;
                        for (int i = oldLength - 1; i >= startIndex; i--) { arr[i + offset] = arr[i]; }
                        startIndex += offset;
                    }
                }
            }

            // The indexer places this at (startIndex + Count) % length.
            this[Count++] = value;
        }

        /// <summary>
        /// Requires Count &gt; 0; there is no empty check.
        /// </summary>
        public T RemoveFirst()
        {
            T value = arr[startIndex];
            if (++startIndex >= arr.Length) startIndex = 0;
            Count--;
            return value;
        }

        /// <summary>
        /// Requires Count &gt; 0.
        /// </summary>
        public T RemoveLast()
        {
            T value = arr[(startIndex + Count - 1) % arr.Length];
            Count--;
            return value;
        }
    }

    /// <summary>
    /// Can be repeated to register one method under several commands; it is not inherited by
    /// overrides.
    /// </summary>
    [AttributeUsage(System.AttributeTargets.Method, Inherited = false, AllowMultiple = true)]
    public class ConsoleMethodAttribute : Attribute
    {
        private string m_command;
        private string m_description;

        public string Command { get { return m_command; } }
        public string Description { get { return m_description; } }

        public ConsoleMethodAttribute(string command, string description)
        {
            this.m_command = command;
            this.m_description = description;
        }
    }

    /// <summary>
    /// Holds what is needed to call a registered console command: the target method, its parameter
    /// types, the instance and a signature string.
    /// </summary>
    public class ConsoleMethodInfo
    {
        public readonly MethodInfo method;
        public readonly Type[] parameterTypes;
        public readonly object instance;
        public readonly string signature;

        public ConsoleMethodInfo(MethodInfo method, Type[] parameterTypes, object instance, string signature)
        {
            this.method = method;
            this.parameterTypes = parameterTypes;
            this.instance = instance;
            this.signature = signature;
        }

        // For methods of components that are not active, method.Invoke returns null. Consider those as invalid.
        public bool IsValid()
        {
            if (!method.IsStatic)
            {
                // Equals(null) also catches destroyed Unity objects, whose reference is not null.
                // Static methods are always valid.
                if (instance == null || instance.Equals(null))
                    return false;
            }

            return true;
        }
    }
}
