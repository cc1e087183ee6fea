/*
 * Counts consecutive wins: each win adds one and any loss resets progress to zero. With three
 * required, win, win, lose leaves zero, and three straight wins complete it.
 */
using Assets.Scripts;
using UnityEngine;

namespace BGEventSystem
{
    public class TaskWinLevelsInARow : TaskTracker
    {
        public override void AddListeners()
        {
            EventSystemController._winGameEvent += WinHandle;
            EventSystemController._loseGameEvent += LoseHandle;
        }

        public override void RemoveListeners()
        {
            EventSystemController._winGameEvent -= WinHandle;
            EventSystemController._loseGameEvent -= LoseHandle;
        }

        void WinHandle()
        {
            this.IncreaseProgress(1);
        }

        void LoseHandle()
        {
            this.ResetProgress();
        }
    }
}
