// Group 2: profiles.
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityStandIn;
using Xunit;

public class ProfileTests : GameTest
{
    private BG_ProfilesUIController ui;

    private static GameObject Ui(string name, Transform parent = null)
    {
        GameObject go = new GameObject(name, typeof(RectTransform));
        go.transform.SetParent(parent, false);
        return go;
    }

    private static GameObject UiButton(string name, Transform parent)
    {
        GameObject go = Ui(name, parent);
        go.AddComponent<Image>();
        go.AddComponent<Button>();
        return go;
    }

    /// <summary>The profile scene as its start needs it: profile data, the controller, the current-profile card and the four-slot screen.</summary>
    private void BuildProfileScene()
    {
        Host.BeginScene();
        Make<BG_ProfileData>("ProfileData");
        Make<BG_ProfilesController>("ProfilesController");
        Make<BG_ProfilesScreenSelectedProfiles>("CurrentProfile").nameField = Ui("Name").AddComponent<TextMeshProUGUI>();
        Transform root = Ui("ProfilesScreen").transform;
        ui = root.gameObject.AddComponent<BG_ProfilesUIController>();
        ui.allProfiles = Ui("AllProfiles", root);
        ui.profileOneText = Ui("Text1", root);
        ui.profileTwoText = Ui("Text2", root);
        ui.profileThreeText = Ui("Text3", root);
        ui.profileFourText = Ui("Text4", root);
        foreach (GameObject text in new[] { ui.profileOneText, ui.profileTwoText, ui.profileThreeText, ui.profileFourText })
        {
            text.AddComponent<TextMeshProUGUI>();
        }
        ui.profileOneSelection = Ui("Selection1", root);
        ui.profileTwoSelection = Ui("Selection2", root);
        ui.profileThreeSelection = Ui("Selection3", root);
        ui.profileFourSelection = Ui("Selection4", root);
        for (int i = 0; i < 4; i++)
        {
            BG_ProfilesScreenProfile slot = Ui("Slot" + i, root).AddComponent<BG_ProfilesScreenProfile>();
            slot.profile = Ui("Card", slot.transform);
            slot.controller = ui;
            ui.profiles.Add(slot);
        }
        ui.deleteProfileButton = UiButton("Delete", root);
        ui.selectProfileButton = UiButton("Select", root);
        Host.EndScene();
        ui.deleteProfileButton.GetComponent<Button>().onClick.AddListener(ui.RemoveProfile);
        ui.selectProfileButton.GetComponent<Button>().onClick.AddListener(ui.SelectProfile);
        Host.RunFrames(2);
    }

    [Fact]
    public void AnAddedProfileIsSavedAndReadBackSelectedAfterARestart()
    {
        BuildProfileScene();
        Assert.Equal("Ana", BG_ProfileData.Instance.profileName);

        BG_ProfilesController.Instance.AddProfile("Bob", Difficulty.HARD);
        Assert.Equal(new[] { "Ana", "Bob" }, PlayerPrefsX.GetStringArray("allProfiles"));

        Host.Quit();
        Host.Reset();
        Host.SetDataFolder(dataFolder);
        BuildProfileScene();
        Assert.Equal(new[] { "Ana", "Bob" }, BG_ProfilesController.Instance.profileNames);
        Assert.Equal(new[] { Difficulty.EASY, Difficulty.HARD }, BG_ProfilesController.Instance.profilesDifficulties);
        Assert.Equal("Bob", BG_ProfileData.Instance.profileName);
        Assert.Equal(Difficulty.HARD, BG_ProfileData.Instance.difficulty);
    }

    [Fact]
    public void TheCreateButtonWorksOnlyWhileTheNameFieldHoldsText()
    {
        BuildProfileScene();
        BG_ProfilesScreenNewProfile screen = Make<BG_ProfilesScreenNewProfile>("NewProfile");
        screen.inputScreen = Ui("Input");
        screen.textInput = Ui("Field").AddComponent<TMP_InputField>();
        screen.text = Ui("FieldText").AddComponent<TextMeshProUGUI>();
        screen.greenButton = UiButton("Create", null);
        BG_DifficultySelectionController difficulty = Make<BG_DifficultySelectionController>("Difficulty");
        difficulty.currentDifficulty = Difficulty.MEDIUM;
        screen.textInput.onValueChanged.AddListener(_ => screen.OnInputChange());
        screen.greenButton.GetComponent<Button>().onClick.AddListener(difficulty.CreateNewProfile);

        screen.ShowScreen();
        Host.Run(0.7f);
        Assert.False(Host.ClickButton(screen.greenButton));

        screen.textInput.text = "Zoe";
        screen.textInput.text = "";
        Assert.False(Host.ClickButton(screen.greenButton));
        Assert.Single(BG_ProfilesController.Instance.profileNames);

        screen.textInput.text = "Zoe";
        Assert.True(Host.ClickButton(screen.greenButton));
        Assert.Equal(new[] { "Ana", "Zoe" }, PlayerPrefsX.GetStringArray("allProfiles"));
        Assert.Equal(Difficulty.MEDIUM, BG_ProfileData.Instance.difficulty);
    }

    [Fact]
    public void DeletingTheActiveProfileKeepsTheListsAlignedDropsItsKeysAndSelectsTheLastOne()
    {
        BuildProfileScene();
        BG_ProfilesController.Instance.AddProfile("Bob", Difficulty.HARD);
        BG_ProfilesController.Instance.AddProfile("Cid", Difficulty.MEDIUM);
        PlayerPrefs.SetString("AnaLocalUserInventory", "{}");
        PlayerPrefs.SetString("BobLocalUserInventory", "{}");

        ui.profiles[1].SelectProfile(1);
        Host.ClickButton(ui.selectProfileButton);
        Assert.Equal("Bob", BG_ProfileData.Instance.profileName);
        Host.ClickButton(ui.deleteProfileButton);
        Host.RunFrames(2);

        Assert.Equal(new[] { "Ana", "Cid" }, PlayerPrefsX.GetStringArray("allProfiles"));
        Assert.Equal(new[] { 0, 1 }, PlayerPrefsX.GetIntArray("allProfilesDificulties").Take(2));
        Assert.False(PlayerPrefs.HasKey("BobLocalUserInventory"));
        Assert.True(PlayerPrefs.HasKey("AnaLocalUserInventory"));
        Assert.Equal("Cid", BG_ProfileData.Instance.profileName);
        Assert.Equal(Difficulty.MEDIUM, BG_ProfileData.Instance.difficulty);
        Assert.Equal("Empty slot", ui.profileThreeText.GetComponent<TextMeshProUGUI>().text);
    }
}
