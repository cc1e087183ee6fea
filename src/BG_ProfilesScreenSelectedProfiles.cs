/*
 * Keeps one scene-wide instance that slides the current-profile panel in to x 18 or out to -701.
 * Showing it also asks BG_ProfilesController to add a default profile.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;


public class BG_ProfilesScreenSelectedProfiles : MonoBehaviour
{
    public static BG_ProfilesScreenSelectedProfiles Instance;

    public GameObject CurrentProfile;
    public TextMeshProUGUI nameField;


    void Awake()
    {
        // A later copy destroys its own GameObject and leaves Instance pointing at the first one.
        if (Instance != null && Instance != this)
        {
            Destroy(gameObject);
            return;
        }
        else
        {
            Instance = this;
        }
    }

    public void ShowCurrentProfile()
    {
        // Runs on every show, before the slide tween is created.
        BG_ProfilesController.Instance.AddDefaultProfile();
        DOTween.Sequence().Append(CurrentProfile.GetComponent<RectTransform>().DOAnchorPosX(18, 0.3f, true));
    }

    public void SetCurrentlySelectedProfile(bool firstTimeStart)
    {
    }

    public void HideCurrentProfile()
    {
        DOTween.Sequence().Append(CurrentProfile.GetComponent<RectTransform>().DOAnchorPosX(-701, 0.3f, true));      
    }

}
