/*
 * A singleton that gives BG_TutorialObject access to a zoom zone's click object and its tutorial
 * interactable.
 */
using UnityEngine;

public class BG_ZZTutorialHelper : MonoBehaviour
{
    public static BG_ZZTutorialHelper instance;

    public ZoomZoneClickObject zoomZoneClickObject;

    public GameObject zzInteractableForTutorial;

    private void Awake()
    {
        instance = this;
    }

    public void OpenZoomZone()
    {
        zoomZoneClickObject.InteractableClicked();
    }
}
