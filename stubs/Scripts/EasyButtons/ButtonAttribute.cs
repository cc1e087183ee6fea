// Stand-in for EasyButtons.ButtonAttribute (an inspector button on a method), written for this project.
// The game's copy of EasyButtons (src/EasyButtons) holds only its enums; the attribute is a marker here.
using System;

namespace EasyButtons
{
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = false, Inherited = true)]
    public sealed class ButtonAttribute : Attribute
    {
        public ButtonAttribute()
        {
        }

        public ButtonAttribute(string name)
        {
            this.name = name;
        }

        public string name { get; }
    }
}
