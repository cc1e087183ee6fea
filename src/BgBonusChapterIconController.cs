/*
 * Bonus chapter icon that appears only in the collectors edition. Clicking it plays a sound and
 * shows a bubble, then locks out repeat clicks for five seconds. CloseBubbleImmediate cancels the
 * lockout and the bubble early.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class BgBonusChapterIconController : MonoBehaviour
{
    public Animator bonusChapterIconAnimator;
    public GameObject activeIcon;
    
    private bool isClicked = false;
    private Coroutine countdown;
    
    private void OnEnable()
    {
        if(!BgDayController.instance.isCollectorsEdition)
        {
            gameObject.SetActive(false);
            return;
        }
        
        // Once BgBonusChapterTrigger has stored this profile's RegularGameFinish flag, the icon
        // becomes non-interactive and the active icon is shown.
        if(BgDayController.instance.isCollectorsEdition && PlayerPrefsX.GetBool(BG_ProfileData.Instance.profileName + "RegularGameFinish"))
        {
            GetComponent<Button>().interactable = false;
            activeIcon.SetActive(true);
        }
    }

    public void BonusContentClick()
    {
        if(isClicked)
            return;
        
        SoundManager.instance.PlaySound(SoundItem.ButtonRegular);
        bonusChapterIconAnimator.SetTrigger("show_bubble");
        isClicked = true;
        // The coroutine clears isClicked after 5 seconds, so the bubble can be triggered again.
        countdown = StartCoroutine(ClickCountdownCoroutine());
    }

    IEnumerator ClickCountdownCoroutine()
    {
        yield return new WaitForSeconds(5);
        isClicked = false;
    }

    public void CloseBubbleImmediate()
    {
        if(countdown != null)
            StopCoroutine(countdown);
        
        bonusChapterIconAnimator.Play("New State");
        bonusChapterIconAnimator.ResetTrigger("show_bubble");
        isClicked = false;
    }
}
