/*
 * Loads profile names and their difficulties from two PlayerPrefs arrays that are paired by index,
 * mirrors them into lists, and writes both arrays back whenever a profile is added or removed.
 * Selecting a profile copies its name and difficulty into BG_ProfileData and stores the name as
 * the last selection. On startup that profile is reselected once the UI controller exists.
 * Removing a profile also deletes its name-prefixed save keys, and StartGame loads the main scene
 * after a short delay.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class BG_ProfilesController : MonoBehaviour
{
    public int currentlyClickedProfileIndex = -1;

    /// <summary>
    /// Index of the profile last applied by SelectProfileCoroutine; -1 until one has been applied.
    /// </summary>
    public int lastSelectedProfile = -1;

    public static BG_ProfilesController Instance;

    public bool profileSelected;

    /// <summary>
    /// Persisted names; profileNames is rebuilt from this array after each change.
    /// </summary>
    private string[] profiles;

    public List<string> profilesList;

    public List<string> profileNames;

    /// <summary>
    /// Difficulties stored as 0, 1 and 2 for easy, medium and hard, matching ConvertIntsToEnums.
    /// </summary>
    private int[] profilesDif;

    public List<Difficulty> profilesDifficulties;

    public string newProfileName;

    public Color inactiveColor;

    public Color color;

    private void Awake()
    {
        // A second instance returns early and leaves the existing singleton in place, without
        // being destroyed.
        if (Instance != null && Instance != this)
        {
            return;
        }

        Instance = this;
        profiles = PlayerPrefsX.GetStringArray("allProfiles");
        profilesList = profiles.ToList();
        profileNames = profilesList;
        // When nothing is stored, a one-element array holding a single default name is saved, so
        // at least one profile exists.
        if (profiles.Length == 0)
        {
            Debug.Log("Number of elements in array " + profiles.Length);
            string item = "Ana";
            string[] array = new string[profiles.Length + 1];
            array[profiles.Length] = item;
            PlayerPrefsX.SetStringArray("allProfiles", array);
            profiles = array;
        }

        profileNames = new List<string>();
        for (int i = 0; i < profiles.Length; i++)
        {
            Debug.Log("Adding profile: " + profiles[i]);
            profileNames.Add(profiles[i]);
        }

        profilesDif = PlayerPrefsX.GetIntArray("allProfilesDificulties");
        // An empty difficulty array is seeded with one easy entry to pair with the default name;
        // AddDefaultProfile seeds medium instead.
        if (profilesDif.Length == 0)
        {
            profilesDif = new int[1] { 0 };
            PlayerPrefsX.SetIntArray("allProfilesDificulties", profilesDif);
        }

        // Appends to the serialized profilesDifficulties list rather than replacing it.
        ConvertIntsToEnums();
        StartCoroutine(InitialProfileSelect());
    }

    public void AddProfile(string name, Difficulty selectedDifficulty)
    {
        // Each stored name equal to the current name gets a suffix appended, for example "Sam"
        // becomes "Sam2"; the remaining entries are then compared against the lengthened name.
        for (int i = 0; i < profiles.Length; i++)
        {
            if (profiles[i].Equals(name))
            {
                string text = "2";
                if (name.Last().Equals("3"))
                {
                    text = "4";
                }
                else if (name.Last().Equals("2"))
                {
                    text = "3";
                }

                name = new StringBuilder().Append(name).Append(text).ToString();
            }
        }

        // Copies the names into an array one longer and puts the new name last, so its index is
        // the old count; the difficulty added below lands at the same index.
        string[] array = new string[profiles.Length + 1];
        for (int j = 0; j < profiles.Length; j++)
        {
            array[j] = profiles[j];
        }

        array[profiles.Length] = name;
        PlayerPrefsX.SetStringArray("allProfiles", array);
        profiles = array;
        profileNames = profiles.ToList();
        profilesDifficulties.Add(selectedDifficulty);
        profilesDif = ConvertEnumsToInt();
        PlayerPrefsX.SetIntArray("allProfilesDificulties", profilesDif);
        // Selects the new profile; SelectProfileCoroutine ignores indices above 3, so a fifth
        // profile is stored but not selected.
        SelectProfile(profileNames.Count - 1);
    }

    public void AddDefaultProfile()
    {
        // Does nothing while any name is loaded; otherwise repeats Awake's seeding, with medium as
        // the default difficulty.
        if (profileNames.Count != 0)
        {
            return;
        }

        if (profiles.Length == 0)
        {
            Debug.Log("Number of elements in array " + profiles.Length);
            string item = "Ana";
            string[] array = new string[profiles.Length + 1];
            array[profiles.Length] = item;
            PlayerPrefsX.SetStringArray("allProfiles", array);
            profiles = array;
        }

        profileNames = new List<string>();
        for (int i = 0; i < profiles.Length; i++)
        {
            Debug.Log("Adding profile: " + profiles[i]);
            profileNames.Add(profiles[i]);
        }

        profilesDif = PlayerPrefsX.GetIntArray("allProfilesDificulties");
        if (profilesDif.Length == 0)
        {
            profilesDif = new int[1] { 1 };
            PlayerPrefsX.SetIntArray("allProfilesDificulties", profilesDif);
        }

        ConvertIntsToEnums();
    }

    public void RemoveProfile(int index)
    {
        // -1 means no profile is clicked and is ignored. Otherwise the entry at the same index is
        // removed from both names and difficulties, both arrays are saved, the UI is refreshed and
        // that profile's keys are deleted.
        if (index != -1)
        {
            // Captured before removal because the keys to delete are prefixed with this name.
            string profileToDelete = profileNames[index];
            profileNames.RemoveAt(index);
            profiles = profileNames.ToArray();
            for (int i = 0; i < profiles.Length; i++)
            {
                profileNames = profiles.ToList();
            }

            PlayerPrefsX.SetStringArray("allProfiles", profiles);
            profilesDifficulties.RemoveAt(index);
            profilesDif = ConvertEnumsToInt();
            PlayerPrefsX.SetIntArray("allProfilesDificulties", profilesDif);
            BG_ProfilesUIController.Instance.ShowExistingProfiles();
            DeletePlayerPrefsForProfile(profileToDelete);
        }
    }

    public void SelectProfile(int index)
    {
        StartCoroutine(SelectProfileCoroutine(index));
    }

    private IEnumerator InitialProfileSelect()
    {
        // Waits until BG_ProfilesUIController.Instance exists before any selection is made.
        yield return new WaitUntil(() => BG_ProfilesUIController.Instance != null);
        if (!PlayerPrefs.HasKey("lastSelectedProfile"))
        {
            SelectProfile(0);
            yield break;
        }

        string lastName = PlayerPrefs.GetString("lastSelectedProfile");
        // Only a stored name found at index 1 to 3 is reselected. Index 0, a missing name (-1) or
        // an index of 4 or more all select 0, which gives the same result for index 0.
        if (FindIndexByName(lastName) > 0 && FindIndexByName(lastName) < 4)
        {
            SelectProfile(FindIndexByName(lastName));
        }
        else
        {
            SelectProfile(0);
        }
    }

    private IEnumerator SelectProfileCoroutine(int index)
    {
        Debug.Log("Selecting profile with index " + index);
        // Accepts only indices 0 to 3; anything else ends silently with no change.
        if (index < 0 || index > 3)
        {
            yield break;
        }

        bool valid = CheckIfProfileExistsAtIndex(index);
        Debug.Log("Index is " + index + " and is valid " + valid);
        if (valid)
        {
            string key = profileNames[index];
            Difficulty diff = profilesDifficulties[index];
            BG_ProfileData.Instance.profileName = key;
            BG_ProfileData.Instance.difficulty = diff;
            BG_ProfilesScreenSelectedProfiles.Instance.nameField.SetText(key);
            lastSelectedProfile = index;
            // Persisted by name rather than index, so it still resolves after entries shift on
            // deletion.
            PlayerPrefs.SetString("lastSelectedProfile", key);
            profileSelected = true;
        }
    }

    /// <summary>
    /// Both tests reduce to index &lt; profileNames.Count, so any negative index also passes.
    /// </summary>
    public bool CheckIfProfileExistsAtIndex(int index)
    {
        if (index < profileNames.Count)
        {
            return true;
        }

        if (index + 1 <= profileNames.Count)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Walks profiles.Length entries, so profilesDif must hold at least that many values.
    /// </summary>
    private void ConvertIntsToEnums()
    {
        for (int i = 0; i < profiles.Length; i++)
        {
            if (profilesDif[i] == 0)
            {
                profilesDifficulties.Add(Difficulty.EASY);
            }
            else if (profilesDif[i] == 1)
            {
                profilesDifficulties.Add(Difficulty.MEDIUM);
            }
            else if (profilesDif[i] == 2)
            {
                profilesDifficulties.Add(Difficulty.HARD);
            }
        }
    }

    private int[] ConvertEnumsToInt()
    {
        // The array has one slot more than the list, and that trailing slot stays 0.
        int[] array = new int[profilesDifficulties.Count + 1];
        for (int i = 0; i < profilesDifficulties.Count; i++)
        {
            if (profilesDifficulties[i] == Difficulty.EASY)
            {
                array[i] = 0;
            }
            else if (profilesDifficulties[i] == Difficulty.MEDIUM)
            {
                array[i] = 1;
            }
            else if (profilesDifficulties[i] == Difficulty.HARD)
            {
                array[i] = 2;
            }
        }

        return array;
    }

    /// <summary>
    /// Keeps scanning after a match, so it returns the last matching index, or -1 if there is none.
    /// </summary>
    public int FindIndexByName(string name)
    {
        int result = -1;
        for (int i = 0; i < profileNames.Count; i++)
        {
            if (profileNames[i].Equals(name))
            {
                result = i;
            }
        }

        return result;
    }

    public void StartGame()
    {
        StartCoroutine(StartGameCoroutine());
    }

    /// <summary>
    /// Removes each listed save key prefixed with the profile's name; clearing firstLevelHint means
    /// a recreated profile with the same name gets the first-time hint again.
    /// </summary>
    private void DeletePlayerPrefsForProfile(string name)
    {
        PlayerPrefs.DeleteKey(name + "DemoFinish");
        PlayerPrefs.DeleteKey(name + "introDone");
        PlayerPrefs.DeleteKey(name + "firstTimeHomeScreen");
        PlayerPrefs.DeleteKey(name + "cutsceneassetslist");
        PlayerPrefs.DeleteKey(name + "cutsceneassetslistenabled");
        PlayerPrefs.DeleteKey(name + "playTaskAnimation");
        PlayerPrefs.DeleteKey(name + "fillProgress");
        PlayerPrefs.DeleteKey(name + "firstUpgrade");
        PlayerPrefs.DeleteKey(name + "bench_UPGRADE");
        PlayerPrefs.DeleteKey(name + "bushes_front_UPGRADE");
        PlayerPrefs.DeleteKey(name + "canopy_UPGRADE");
        PlayerPrefs.DeleteKey(name + "chimney_UPGRADE");
        PlayerPrefs.DeleteKey(name + "entrance_bushes_UPGRADE");
        PlayerPrefs.DeleteKey(name + "fence_UPGRADE");
        PlayerPrefs.DeleteKey(name + "flower_arrangement_UPGRADE");
        PlayerPrefs.DeleteKey(name + "green_house_UPGRADE");
        PlayerPrefs.DeleteKey(name + "Outdoor_faucet_UPGRADE");
        PlayerPrefs.DeleteKey(name + "roof_UPGRADE");
        PlayerPrefs.DeleteKey(name + "shed_UPGRADE");
        PlayerPrefs.DeleteKey(name + "stairs_UPGRADE");
        PlayerPrefs.DeleteKey(name + "windows_UPGRADE");
        PlayerPrefs.DeleteKey(name + "currentDay_1");
        PlayerPrefs.DeleteKey(name + "currentDay_2");
        PlayerPrefs.DeleteKey(name + "currentDay_3");
        PlayerPrefs.DeleteKey(name + "currentDay_4");
        PlayerPrefs.DeleteKey(name + "allLevelFinished");
        PlayerPrefs.DeleteKey(name + "allLevelFinished_demo");
        PlayerPrefs.DeleteKey(name + "allLevelFinished_standard");
        PlayerPrefs.DeleteKey(name + "cameraposition");
        PlayerPrefs.DeleteKey(name + "introShown");
        PlayerPrefs.DeleteKey(name + "firstPlay");
        PlayerPrefs.DeleteKey(name + "LocalUserInventory");
        PlayerPrefs.DeleteKey(name + "istutorialdone");
        PlayerPrefs.DeleteKey(name + "LocalAchievements");
        PlayerPrefs.DeleteKey(name + "LastPlayedDateTime");
        PlayerPrefs.DeleteKey(name + "DayStreak");
        PlayerPrefs.DeleteKey(name + "WinStreak");
        PlayerPrefs.DeleteKey(name + "DialogueReaderSkip");
        PlayerPrefs.DeleteKey(name + "RegularGameFinish");
        PlayerPrefs.DeleteKey(name + "BethStory_01");
        PlayerPrefs.DeleteKey(name + "BethStory_02");
        PlayerPrefs.DeleteKey(name + "BethStory_03");
        PlayerPrefs.DeleteKey(name + "BethStory_04");
        PlayerPrefs.DeleteKey(name + "BethStory_05");
        PlayerPrefs.DeleteKey(name + "BethStory_06");
        PlayerPrefs.DeleteKey(name + "BethStory_07");
        PlayerPrefs.DeleteKey(name + "Bonus_01");
        PlayerPrefs.DeleteKey(name + "Bonus_02");
        PlayerPrefs.DeleteKey(name + "Bonus_03");
        PlayerPrefs.DeleteKey(name + "Bonus_04");
        PlayerPrefs.DeleteKey(name + "Bonus_05");
        PlayerPrefs.DeleteKey(name + "Bonus_06");
        PlayerPrefs.DeleteKey(name + "Bonus_07");
        PlayerPrefs.DeleteKey(name + "CELevelsFinished");
        PlayerPrefs.DeleteKey(name + "CollectorsFinish");
        PlayerPrefs.DeleteKey(name + "StandardFinish");
        PlayerPrefs.DeleteKey(name + "firstLevelHint");
    }

    private IEnumerator StartGameCoroutine()
    {
        yield return new WaitForSeconds(0.3f);
        // Starts the async load without holding on to the returned operation.
        SceneManager.LoadSceneAsync("MainScene");
    }

    /// <summary>
    /// Enables both the select and delete buttons and tints them with color only when the index is
    /// below the name count; otherwise both are disabled and tinted with inactiveColor.
    /// </summary>
    public void CheckIfSelectedProfileIsValidForActions(int index)
    {
        if (CheckIfProfileExistsAtIndex(index))
        {
            BG_ProfilesUIController.Instance.selectProfileButton.GetComponent<Button>().interactable = true;
            BG_ProfilesUIController.Instance.selectProfileButton.transform.GetComponent<Image>().color = color;
            BG_ProfilesUIController.Instance.deleteProfileButton.GetComponent<Button>().interactable = true;
            BG_ProfilesUIController.Instance.deleteProfileButton.transform.GetComponent<Image>().color = color;
        }
        else
        {
            BG_ProfilesUIController.Instance.selectProfileButton.GetComponent<Button>().interactable = false;
            BG_ProfilesUIController.Instance.selectProfileButton.transform.GetComponent<Image>().color = inactiveColor;
            BG_ProfilesUIController.Instance.deleteProfileButton.GetComponent<Button>().interactable = false;
            BG_ProfilesUIController.Instance.deleteProfileButton.transform.GetComponent<Image>().color = inactiveColor;
        }
    }
}
