/*
 * Configures one level-select button from a SingleLevel. It labels the button with the second and
 * third underscore-separated parts of the level name, shows the child graphic that matches the
 * level state, and sends clicks back to ChooseLevelDialog.instance. SetState picks the visual: the
 * state graphic, the label color and visibility, and a dot sprite taken from the dialog's
 * BgChoseLevelButtonsActions. Select and Deselect toggle the selectedState marker, and only Active
 * levels start selected. The dialog calls SetupLevelButton once when it spawns the button and
 * again on each refresh.
 */
using System;
using System.Collections.Generic;
using Firebase.Analytics;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ChooseLevelButton : MonoBehaviour
    {
        /// <summary>
        /// One-based level number; ClickedOnLevel subtracts one again, so the dialog gets back the
        /// same zero-based index it passed in.
        /// </summary>
        private int level;
        private SingleLevel.LevelState levelState;
        /// <summary>
        /// One visual per level state, indexed by SetState: 0 Locked, 1 Active, 2 Skipped, 3
        /// Completed.
        /// </summary>
        public List<GameObject> buttonStates;
        public GameObject selectedState;

        public void SetupLevelButton(int levelIndex, SingleLevel singleLevel)
        {
            level = levelIndex + 1;
            name = "Level " + levelIndex + " btn";
            // The level name needs at least three underscore-separated parts; for a name like
            // "X_03_02" the label becomes "03_02".
            String direct = singleLevel.levelName.Split(char.Parse("_"))[1]+"_" + singleLevel.levelName.Split(char.Parse("_"))[2];
            if(GetComponentInChildren<Text>())
                GetComponentInChildren<Text>().text = direct;
            if(GetComponentInChildren<TextMeshProUGUI>())
                GetComponentInChildren<TextMeshProUGUI>().text = direct;
            levelState = singleLevel.levelState;
            // Each state maps to its buttonStates index. Only Active selects the button, which
            // also notifies the dialog's BgChoseLevelButtonsActions.
            switch (levelState)
            {
                case SingleLevel.LevelState.Locked:
                    
                    SetState(0);
                    Deselect();
                    break;
                case SingleLevel.LevelState.Active:
                    
                    SetState(1);
                    Select();
                    break;
                case SingleLevel.LevelState.Skipped:
                    SetState(2);
                    Deselect();
                    break;
                case SingleLevel.LevelState.Completed:
                    SetState(3);
                    Deselect();
                    break;
                default:
                    // A value outside the four known states stops setup here, before the button is
                    // activated or given its click listener.
                    throw new ArgumentOutOfRangeException();
            }
            gameObject.SetActive(true);
            
            //adding listener onButtonClick
            GetComponent<Button>().onClick.AddListener(ClickedOnLevel);
        }

        private void SetState(int index)
        {
            // Only the graphic at the given index is shown; an index past the end of the list
            // leaves all of them hidden.
            for (int i = 0; i < buttonStates.Count; i++)
            {
                if (i == index)
                {
                    buttonStates[i].SetActive(true);
                }
                else
                {
                    buttonStates[i].SetActive(false);
                }
            }

            // Non-active states get a white label and a white dot. Locked (0) also hides the
            // label, while Skipped and Completed turn it back on in case an earlier setup had
            // hidden it.
            if (index != 1)
            {
                if (GetComponentInChildren<Text>())
                    GetComponentInChildren<Text>().color = Color.white;
                if (GetComponentInChildren<TextMeshProUGUI>())
                    GetComponentInChildren<TextMeshProUGUI>().color = Color.white;
                if (selectedState != null)
                {
                    // The dot sprite is swapped only when the dialog has a
                    // BgChoseLevelButtonsActions with that sprite assigned; otherwise the current
                    // sprite stays.
                    if (ChooseLevelDialog.instance.GetComponent<BgChoseLevelButtonsActions>() != null && ChooseLevelDialog.instance.GetComponent<BgChoseLevelButtonsActions>().whiteDot != null)
                        selectedState.GetComponent<Image>().sprite = ChooseLevelDialog.instance.GetComponent<BgChoseLevelButtonsActions>().whiteDot;
                }
                if (index == 0)
                {
                    if (GetComponentInChildren<Text>())
                        GetComponentInChildren<Text>().enabled = false;
                    if (GetComponentInChildren<TextMeshProUGUI>())
                        GetComponentInChildren<TextMeshProUGUI>().enabled = false;
                }
                else
                {
                    if (GetComponentInChildren<Text>())
                        GetComponentInChildren<Text>().enabled = true;
                    if (GetComponentInChildren<TextMeshProUGUI>())
                        GetComponentInChildren<TextMeshProUGUI>().enabled = true;
                }
            }
            else if (index == 1)
            {
                // The Active state gets a black label and the black dot.
                if (GetComponentInChildren<Text>())
                    GetComponentInChildren<Text>().color = Color.black;
                if (GetComponentInChildren<TextMeshProUGUI>())
                {
                    GetComponentInChildren<TextMeshProUGUI>().enabled = true;
                    GetComponentInChildren<TextMeshProUGUI>().color = Color.black;
                }
                if (selectedState != null)
                {
                    if (ChooseLevelDialog.instance.GetComponent<BgChoseLevelButtonsActions>() != null && ChooseLevelDialog.instance.GetComponent<BgChoseLevelButtonsActions>().blackDot != null)
                        selectedState.GetComponent<Image>().sprite = ChooseLevelDialog.instance.GetComponent<BgChoseLevelButtonsActions>().blackDot;
                }
            }
        }

        /// <summary>
        /// Besides showing the marker, Select passes this button's transform to the dialog's
        /// BgChoseLevelButtonsActions when that component is present.
        /// </summary>
        public void Select()
        {
            selectedState.SetActive(true);
            if (ChooseLevelDialog.instance.GetComponent<BgChoseLevelButtonsActions>() != null)
            {
                ChooseLevelDialog.instance.GetComponent<BgChoseLevelButtonsActions>().ButtonClicked(this.gameObject.transform);
            }
        }

        public void Deselect()
        {
            selectedState.SetActive(false);
        }

        public void ClickedOnLevel()
        {
            ChooseLevelDialog.instance.LevelClicked(levelState, level-1);
        }
    }
