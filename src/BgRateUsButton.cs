/*
 * Runs OnClickEvents two seconds after OnClickDelay is called, plays the hide animation when the
 * main hub raises its hide-icons event while enabled, and can deactivate itself.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class BgRateUsButton : MonoBehaviour
{
    public Animator rateUsAnimator;
    public BGWaver waver;
    public UnityEvent OnClickEvents;

    private void OnEnable()
    {
        BgMainHubDialog.OnHideMainHubIcons += HideButton;
    }

    private void OnDisable()
    {
        BgMainHubDialog.OnHideMainHubIcons -= HideButton;
    }

    public void DisableButton()
    {
        gameObject.SetActive(false);
    }

    public void OnClickDelay()
    {
        StartCoroutine(OnClickInvokeDelay());
    }

    IEnumerator OnClickInvokeDelay()
    {
        // Deactivating the object before this wait ends stops the coroutine, so the events never
        // run.
        yield return new WaitForSeconds(2);
        OnClickEvents?.Invoke();
    }

    public void HideButton()
    {
        rateUsAnimator.SetTrigger("hideButton");
    }
}
