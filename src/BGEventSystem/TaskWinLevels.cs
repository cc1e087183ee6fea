/*
 * Counts wins: each game win raised through EventSystemController adds one progress, subject to
 * the base class's expiry and tracking checks.
 */
using UnityEngine;
using BGEventSystem;

namespace BGEventSystem
{
    public class TaskWinLevels : TaskTracker
    {
        public override void AddListeners()
        {
            EventSystemController._winGameEvent += WinHandle;
        }

        public override void RemoveListeners()
        {
            EventSystemController._winGameEvent -= WinHandle;
        }
        public virtual void WinHandle()
        {
            this.IncreaseProgress(1);
        }
    }
}
