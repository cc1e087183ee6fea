/*
 * Asks the LevelOrder instance to restart the level when ResetLevel is invoked.
 */
using UnityEngine;
using UnityEngine.UI;

public class BgResetLevelDialog : MonoBehaviour
{
    public void ResetLevel()
    {
        LevelOrder.instance.RestartLevel();
    }
}
