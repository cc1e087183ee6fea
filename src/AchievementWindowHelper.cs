/*
 * Closes the achievements dialog and, half a second later, opens the main hub through UIManager's
 * callbacks; the ?. skips either step when no handler is set.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AchievementWindowHelper : MonoBehaviour
{
    public void CloseAchievementWindow()
    {
        StartCoroutine(CloseAchievementWindowCoroutine());
    }

    IEnumerator CloseAchievementWindowCoroutine()
    {
        UIManager.instance.closeDialog?.Invoke(DialogIDs.AchievementsDialog);
        yield return new WaitForSeconds(0.5f);
        UIManager.instance.showDialog?.Invoke(DialogIDs.MainHub);
    }
}
