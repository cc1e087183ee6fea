/*
 * Button handlers for the special-offer, daily-offer and more-games dialogs. Each purchase handler
 * stores its product and a pending flag on the matching controller. It then closes its dialog and
 * opens the reward animation dialog. The matching Done method clears that flag again. The
 * more-games reward instead opens the animation dialog when the app regains focus.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using SELDELOR.ShopSystem.Core;

public class BG_SpecialOfferHelper : MonoBehaviour
{
    public BG_IAP_ProductObject specialOfferItem, dailyOfferItem, moreGamesReward;

    void OnEnable()
    {

    }

    void OnDisable()
    {

    }

    public void CloseDialog()
    {
        BG_EventController.Instance.NoMoreEventDialogsToShow();
    }

    public void CloseDailyOfferDialog()
    {
        BG_EventController.Instance.NoMoreDailyOfferToShow();
    }

    public void CloseSpecialOffer()
    {
        StartCoroutine(CloseSpecialOfferCoroutine());
    }

    /// <summary>
    /// Closing waits 2.5 s, and starting this twice schedules two separate close requests.
    /// </summary>
    IEnumerator CloseSpecialOfferCoroutine()
    {
        yield return new WaitForSeconds(2.5f);
        Debug.Log("Closing SpecialOfferDialog");
        UIManager.instance.closeDialog?.Invoke(DialogIDs.SpecialOfferDialog);
    }

    public void SpecialOfferPurchase()
    {
        // The product and the flag are set before the animation dialog is shown.
        BG_SpecialOfferController.Instance.specialOfferItem = specialOfferItem;
        BG_SpecialOfferController.Instance.isSpecialOfferPurchase = true;
        BG_EventController.Instance.NoMoreEventDialogsToShow();
        UIManager.instance.closeDialog?.Invoke(DialogIDs.SpecialOfferDialog);
        UIManager.instance.showDialog?.Invoke(DialogIDs.DailyRewardAnimationDialog);
    }

    public void DailyOfferPurchase()
    {
        BG_DailyOfferController.Instance.dailyOfferItem = dailyOfferItem;
        BG_DailyOfferController.Instance.isDailyOfferPurchase = true;
        BG_EventController.Instance.NoMoreDailyOfferToShow();
        UIManager.instance.closeDialog?.Invoke(DialogIDs.DailyOfferDialog);
        UIManager.instance.showDialog?.Invoke(DialogIDs.DailyRewardAnimationDialog);
    }

    public void MoreGamesReward()
    {
        // No dialog opens here; the swap happens in OnApplicationFocus once the app regains focus.
        BgMoreGamesReward.Instance.moreGamesReward = moreGamesReward;
        BgMoreGamesReward.Instance.isMoreGamesReward = true;
    }

    public void SpecialOfferPurchaseDone()
    {
        BG_SpecialOfferController.Instance.isSpecialOfferPurchase = false;
    }
    
    public void DailyOfferPurchaseDone()
    {
        BG_DailyOfferController.Instance.isDailyOfferPurchase = false;
    }

    void OnApplicationFocus(bool hasFocus)
    {
        if(hasFocus)
        {
            // The flag is not cleared here. Every focus gain while it stays true closes the
            // more-games dialog and opens the animation dialog again.
            if(BgMoreGamesReward.Instance.isMoreGamesReward)
            {
                UIManager.instance.closeDialog?.Invoke(DialogIDs.MoreGamesDialog);
                UIManager.instance.showDialog?.Invoke(DialogIDs.DailyRewardAnimationDialog);
            }
        }
    }
}
