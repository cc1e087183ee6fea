/*
 * Builds the level-select list from LevelOrder.instance.finalLevels, one ChooseLevelButton per
 * level, and tracks which level the Play button will start. Buttons report clicks through the
 * static instance, LevelClicked moves the selection, and PlayButtonClicked spawns the chosen
 * level. Each time the dialog is enabled, setup runs again on every button, so their states follow
 * LevelOrder's current data.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;

public class ChooseLevelDialog : MonoBehaviour
{
  public static ChooseLevelDialog instance;
  public Transform buttonsHolder;
  public GameObject levelButtonTamplate;
  private List<GameObject> levelButtons;
  public TextMeshProUGUI selectedLevel;
  public Button playButton;
  public static bool testAllLevels = true;
  bool levelsGenerated = false;

  /// <summary>
  /// Zero-based index into finalLevels. When several levels are Active, the last one wins during
  /// spawn and refresh.
  /// </summary>
  private int currentlySelected;

  void Awake()
  {
      instance = this;
  }

  private void Start()
  {
      SpawnLevelButtons();
  }

  void SpawnLevelButtons()
  {
      levelButtons = new List<GameObject>();
      for (int i = 0; i < LevelOrder.instance.finalLevels.Count; i++)
      {
          var buttonTMP = Instantiate(levelButtonTamplate, buttonsHolder);

          buttonTMP.GetComponent<ChooseLevelButton>().SetupLevelButton(i, LevelOrder.instance.finalLevels[i]);
          // Whichever button ends up as the holder's first child is taken out of the layout and
          // parked at (-1000, -1000).
          if (buttonTMP.transform.GetSiblingIndex() == 0)
          {
              buttonTMP.GetComponent<LayoutElement>().ignoreLayout = true;
              buttonTMP.transform.position = new Vector3(-1000f, -1000f, buttonTMP.transform.position.z);
          }
          levelButtons.Add(buttonTMP);
          if (LevelOrder.instance.finalLevels[i].levelState == SingleLevel.LevelState.Active)
          {
              currentlySelected = i;
          }
      }

      levelsGenerated = true;
  }

  private void OnEnable()
  {
      // On the first enable, OnEnable runs before Start, so levelButtons does not exist yet; the
      // refresh is deferred to the end of the frame so Start can build the list first.
      if(levelsGenerated)
          RefreshButtons();
      else
          StartCoroutine(LateRefreshButtons());
      selectedLevel.text = "Level " + (LevelOrder.instance.GetActiveLevelIndex() + 1);
  }

  IEnumerator LateRefreshButtons()
  {
      yield return new WaitForEndOfFrame();
      RefreshButtons();
  }

  void RefreshButtons()
  {
      int valid = 0;
      // Expects finalLevels to have at least as many entries as there are spawned buttons.
      for (int i = 0; i < levelButtons.Count; i++)
      {
          levelButtons[i].GetComponent<ChooseLevelButton>().SetupLevelButton(i, LevelOrder.instance.finalLevels[i]);
          if (LevelOrder.instance.finalLevels[i].levelState == SingleLevel.LevelState.Active)
          {
              currentlySelected = i;
          }
          if (LevelOrder.instance.finalLevels[i].levelState != SingleLevel.LevelState.Locked)
              valid++;
      }
      // The grid's constraint count follows the number of non-locked levels; for example, three
      // unlocked levels out of ten give a constraint count of 3.
      if (buttonsHolder != null)
      {
          if (buttonsHolder.GetComponent<GridLayoutGroup>())
              buttonsHolder.GetComponent<GridLayoutGroup>().constraintCount = valid;
      }
  }

  public void LevelClicked(SingleLevel.LevelState levelState, int index)
  {
      // Clicks on locked levels change nothing. Otherwise every marker is cleared before the
      // clicked button is selected.
      if (levelState != SingleLevel.LevelState.Locked)
      {
          for (int i = 0; i < levelButtons.Count; i++)
          {
              levelButtons[i].GetComponent<ChooseLevelButton>().Deselect();
          }
          currentlySelected = index;
          levelButtons[currentlySelected].GetComponent<ChooseLevelButton>().Select();
          selectedLevel.text = "Level " + (currentlySelected + 1);
      }
  }

  void SelectButton(int index)
  {
      
  }

  public void PlayButtonClicked()
    {
      // Records for this profile that play has started, under the key made of the profile name
      // plus "firstPlay", before spawning the chosen level.
      PlayerPrefs.SetInt(BG_ProfileData.Instance.profileName+"firstPlay",1);
      LevelOrder.instance.SpawnLevelByIndex(currentlySelected);
    }
}
