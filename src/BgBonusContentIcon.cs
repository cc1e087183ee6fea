/*
 * Clears the animator's show_bubble trigger so a queued bubble animation does not fire.
 */
using UnityEngine;

public class BgBonusContentIcon : MonoBehaviour
{
    public Animator bonusChapterIconAnimator;

    public void ResetTrigger()
    {
        bonusChapterIconAnimator.ResetTrigger("show_bubble");
    }
}
