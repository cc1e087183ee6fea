/*
 * Property attribute holding element header text and two display flags for a list field.
 */
using UnityEngine;

namespace SubjectNerd.Utilities
{
    public class ReorderableAttribute : PropertyAttribute
    {
        public string ElementHeader { get; protected set; }
        public bool HeaderZeroIndex { get; protected set; }
        public bool ElementSingleLine { get; protected set; }

        /// <summary>
        /// The parameterless form sets HeaderZeroIndex to false, while the optional-argument form
        /// defaults it to true; [Reorderable] with no arguments picks the parameterless one.
        /// </summary>
        public ReorderableAttribute()
        {
            this.ElementHeader = string.Empty;
            this.HeaderZeroIndex = false;
            this.ElementSingleLine = false;
        }

        public ReorderableAttribute(string headerString = "", bool isZeroIndex = true, bool isSingleLine = false)
        {
            this.ElementHeader = headerString;
            this.HeaderZeroIndex = isZeroIndex;
            this.ElementSingleLine = isSingleLine;
        }
    }
}
