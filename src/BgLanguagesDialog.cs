/*
 * Records whether the languages dialog is open and turns off camera zoom while the dialog is
 * enabled. Zoom is turned back on when the dialog is disabled.
 */
using UnityEngine;

public class BgLanguagesDialog : MonoBehaviour
{
    public static BgLanguagesDialog Instance;

    public bool languagesDialogOpen = false;

    private void Awake()
    {
        // A second copy destroys only this component, not its GameObject.
        if (Instance != null && Instance != this)
            Destroy(this);
        else
            Instance = this;
    }


    private void OnEnable()
    {
        languagesDialogOpen = true;
        CameraMoveController.instance.SetZoomEnabled(false);
    }

    private void OnDisable()
    {
        languagesDialogOpen = false;
        CameraMoveController.instance.SetZoomEnabled(true);
    }
}
