/*
 * Property attribute with no settings, carrying no data of its own.
 */
using UnityEngine;

namespace SubjectNerd.Utilities
{
    public class EditScriptableAttribute : PropertyAttribute
    {
        public EditScriptableAttribute()
        {
        }
    }
}
