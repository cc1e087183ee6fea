/*
 * Forwards Animator events on the chest object to the controller, so clips can trigger icon
 * animations, item grants, the chest sound and the reset that ends the dialog.
 */
using UnityEngine;

public class BgDailyRewardAnimationEventHelper : MonoBehaviour
{
    public BgDailyRewardAnimationController controller;
    
    public void EndAnimation()
    {
    }

    public void BackToDefault()
    {
        controller.AnimatorBackToDefaultState();
    }

    public void PlayRewardAnimation()
    {
        controller.PlayRewardAnimation();
    }

    public void RewardItem()
    {
        controller.RewardItem();
    }

    public void PlayChestSound()
    {
        controller.PlayChestSound();
    }
}
