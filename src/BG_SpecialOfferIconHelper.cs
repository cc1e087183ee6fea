/*
 * When the main hub raises its hide-icons event, this waits 0.3 s, then closes the main hub and
 * opens the special-offer dialog. HideIconDaily does the same for the daily-offer dialog, but it
 * is not subscribed to any event here, so it runs only when called directly.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BG_SpecialOfferIconHelper : MonoBehaviour
{
    public Animator specialOfferAnimator;

    private void OnEnable()
    {
        BgMainHubDialog.OnHideMainHubIcons += HideIcon;
    }

    private void OnDisable()
    {
        BgMainHubDialog.OnHideMainHubIcons -= HideIcon;
    }

    public void HideIcon()
    {
        StartCoroutine(HideIconCoroutine());
    }

    IEnumerator HideIconCoroutine()
    {
        yield return new WaitForSeconds(0.3f);
        UIManager.instance.closeDialog?.Invoke(DialogIDs.MainHub);
        UIManager.instance.showDialog?.Invoke(DialogIDs.SpecialOfferDialog);
    }

    public void HideIconDaily()
    {
        StartCoroutine(HideDailyOfferIcon());
    }

    IEnumerator HideDailyOfferIcon()
    {
        yield return new WaitForSeconds(0.3f);
        UIManager.instance.closeDialog?.Invoke(DialogIDs.MainHub);
        UIManager.instance.showDialog?.Invoke(DialogIDs.DailyOfferDialog);
    }
}
