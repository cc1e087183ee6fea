/*
 * Animates profile-screen pieces: the logo scales in or out over 0.3 seconds, and the animated
 * panel slides between anchored x -329 and 1500.
 */
using UnityEngine;
using DG.Tweening;

public class BG_ProfilesScreenLogo : MonoBehaviour
{
    public GameObject logo;
    public GameObject ana;
    public GameObject animatedComponent;


    public void ShowLogo()
    {
        DOTween.Sequence().Append(logo.transform.DOScale(new Vector3(1, 1, 1), .3f));
    }

    public void HideLogo()
    {
        DOTween.Sequence().Append(logo.transform.DOScale(new Vector3(0, 0, 0), .3f));
    }

    public void ShowAna()
    {
        // The true argument makes DOTween snap the position to whole numbers.
        DOTween.Sequence().Append(animatedComponent.GetComponent<RectTransform>().DOAnchorPosX(-329, 0.3f, true));
    }

    public void HideAna()
    {
        DOTween.Sequence().Append(animatedComponent.GetComponent<RectTransform>().DOAnchorPosX(1500, 0.3f, true));
    }

}
