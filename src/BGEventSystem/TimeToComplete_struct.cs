/*
 * Serializable countdown duration, split into day, hour, minute and second fields.
 */
using System;

namespace BGEventSystem
{
    [Serializable]
    public struct TimeToComplete_struct
    {
        public int days;
        public int hours;
        public int minutes;
        public int seconds;
    }
}
