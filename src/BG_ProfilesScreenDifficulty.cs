/*
 * Forwards a chosen box index to the difficulty controller, which deselects the rest.
 */
using UnityEngine;
using DG.Tweening;

public class BG_ProfilesScreenDifficulty : MonoBehaviour
{
    public BG_DifficultySelectionController controller;

    public void SelectBox(int index)
    {
        controller.DeselectOtherProfiles(index);
    }
}
