/*
 * Passes a one-shot request through PlayerPrefs: SetAnimationToPlay stores 1, and the next enable
 * that reads 1 fires the "energy_refill" trigger and stores 0, so the animation plays once.
 */
using UnityEngine;

public class BgRateUsAnimationTrigger : MonoBehaviour
{
    public Animator animator;
    private bool rateUsRefillAnimation;

    private void OnEnable()
    {

        // An absent key counts as no request.
        if (PlayerPrefs.HasKey("rateUsRefillAnimation"))
        {
            rateUsRefillAnimation = (PlayerPrefs.GetInt("rateUsRefillAnimation") != 0);

            if (rateUsRefillAnimation) {
                animator.SetTrigger("energy_refill");
                rateUsRefillAnimation = false;
                PlayerPrefs.SetInt("rateUsRefillAnimation", rateUsRefillAnimation ? 1 : 0);
            }
        }
    }

    public void SetAnimationToPlay()
    {
        rateUsRefillAnimation = true;
        PlayerPrefs.SetInt("rateUsRefillAnimation", rateUsRefillAnimation ? 1 : 0);
    }

   
}
