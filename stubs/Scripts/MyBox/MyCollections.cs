// Stand-in for MyBox's collection extension IsNullOrEmpty, written for this project.
// src/MyBox holds the rest of the partial MyBox copy (its attributes).
using System.Collections.Generic;

namespace MyBox
{
    public static class MyCollections
    {
        /// <summary>True when the list is null or has no elements.</summary>
        public static bool IsNullOrEmpty<T>(this IList<T> collection)
        {
            return collection == null || collection.Count == 0;
        }
    }
}
