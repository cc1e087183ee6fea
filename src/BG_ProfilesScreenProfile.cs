/*
 * Handles one profile slot. A valid index makes the UI controller deselect the others, asks
 * BG_ProfilesController to check it, and slides the slot to x 63. Deselecting slides it back to
 * -12.
 */
using UnityEngine;
using DG.Tweening;

public class BG_ProfilesScreenProfile : MonoBehaviour
{
    public GameObject profile;
    public BG_ProfilesUIController controller;

    public void SelectProfile(int index)
    {
        // Ignores slots past the last stored profile; with two names, index 2 or higher returns
        // here.
        if(BG_ProfilesController.Instance.profileNames.Count - 1 < index)
        {
            return;
        }

        controller.DeselectOtherProfiles(index);
        BG_ProfilesController.Instance.CheckIfSelectedProfileIsValidForActions(index);

        DOTween.Sequence().Append(profile.GetComponent<RectTransform>().DOAnchorPosX(63, .3f));

    }

    public void DeselectProfile()
    {
        DOTween.Sequence().Append(profile.GetComponent<RectTransform>().DOAnchorPosX(-12, .3f));
    }


}
