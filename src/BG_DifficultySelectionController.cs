/*
 * Drives a three-option difficulty picker window. Showing the window scales it up over 0.3 s and
 * preselects the second box. DeselectOtherProfiles lights exactly one checkmark/glow pair and
 * records the matching difficulty. CreateNewProfile passes that difficulty, together with the
 * profile controller's pending name, to AddProfile.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public class BG_DifficultySelectionController : MonoBehaviour
{
    public GameObject easyCheckmark;

    public GameObject easyGlow;

    public GameObject mediumCheckmark;

    public GameObject mediumGlow;

    public GameObject hardCheckmark;

    public GameObject hardGlow;

    public GameObject difficultyWindow;

    /// <summary>
    /// Indexed in the same order as the easy, medium and hard pairs; DeselectOtherProfiles only
    /// reacts to indices 0 to 2.
    /// </summary>
    public List<BG_ProfilesScreenDifficulty> difficultyBoxes;

    /// <summary>
    /// Holds the last choice made through DeselectOtherProfiles, and CreateNewProfile reads it, so
    /// a new profile gets whichever difficulty was picked last.
    /// </summary>
    public Difficulty currentDifficulty;

    public void ShowDifficultyScreen()
    {
        Sequence s = DOTween.Sequence();
        s.Append(difficultyWindow.transform.DOScale(new Vector3(1f, 1f, 1f), 0.3f));
        // Preselects the second box each time the window opens.
        difficultyBoxes[1].SelectBox(1);
    }

    public void HideDifficultyScreen()
    {
        Sequence s = DOTween.Sequence();
        s.Append(difficultyWindow.transform.DOScale(new Vector3(0f, 0f, 0f), 0.3f));
    }

    /// <summary>
    /// Loops over the box count, not a fixed three. The index equal to exclude shows its pair and
    /// sets currentDifficulty, and every other index from 0 to 2 hides its pair. Example: exclude 2
    /// hides easy and medium, shows hard and stores HARD. An exclude outside 0 to 2 hides all three
    /// and leaves currentDifficulty unchanged.
    /// </summary>
    public void DeselectOtherProfiles(int exclude)
    {
        for (int i = 0; i < difficultyBoxes.Count; i++)
        {
            if (i == exclude)
            {
                if (exclude == 0)
                {
                    easyCheckmark.SetActive(true);
                    easyGlow.SetActive(true);
                    currentDifficulty = Difficulty.EASY;
                    continue;
                }

                if (exclude == 1)
                {
                    mediumCheckmark.SetActive(true);
                    mediumGlow.SetActive(true);
                    currentDifficulty = Difficulty.MEDIUM;
                    continue;
                }

                if (exclude == 2)
                {
                    hardCheckmark.SetActive(true);
                    hardGlow.SetActive(true);
                    currentDifficulty = Difficulty.HARD;
                    continue;
                }
            }
            else if (i == 0)
            {
                easyCheckmark.SetActive(false);
                easyGlow.SetActive(false);
            }
            else if (i == 1)
            {
                mediumCheckmark.SetActive(false);
                mediumGlow.SetActive(false);
            }
            else if (i == 2)
            {
                hardCheckmark.SetActive(false);
                hardGlow.SetActive(false);
            }
        }
    }

    public void CreateNewProfile()
    {
        // Reads newProfileName from the controller singleton, so the name must already be set
        // there.
        BG_ProfilesController.Instance.AddProfile(BG_ProfilesController.Instance.newProfileName, currentDifficulty);
    }
}
