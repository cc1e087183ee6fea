/*
 * Parameterless method that forwards to HOItemsController's punish-screen trigger reset.
 */
using UnityEngine;

public class HOPunishScreenAnimatorHelper : MonoBehaviour
{
    public void ResetTrigger()
    {
        HOItemsController.instance.ResetPunishScreenTrigger();
    }
}
