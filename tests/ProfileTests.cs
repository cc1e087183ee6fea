// Profiles.
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityStandIn;
using Xunit;

/// <summary>
/// Exercises the profile flow on a small scene that BuildProfileScene lays out: profile data, the
/// profiles controller, the current-profile card and a four-slot profiles screen. The scene is
/// ended first, then the delete and select buttons are wired and two frames run. Tests drive it
/// through BG_ProfilesController.AddProfile, slot SelectProfile calls and Host.ClickButton, and
/// check the names and difficulties saved under PlayerPrefs and PlayerPrefsX keys. A fresh build
/// leaves one profile, Ana at EASY, already active, and the other tests treat it as slot 0. A
/// restart is played as Host.Quit, Host.Reset and SetDataFolder on the same folder, so only what
/// was saved survives; the later tests make their own new-profile, difficulty, quit, language and
/// window objects and time their animations with Host.Run.
/// </summary>
public class ProfileTests : GameTest
{
    /// <summary>
    /// Set by BuildProfileScene and read by the tests that follow it.
    /// </summary>
    private BG_ProfilesUIController ui;

    /// <summary>
    /// An object with a RectTransform, placed under parent without keeping its world position, or
    /// at the root when parent is null.
    /// </summary>
    private static GameObject Ui(string name, Transform parent = null)
    {
        GameObject go = new GameObject(name, typeof(RectTransform));
        go.transform.SetParent(parent, false);
        return go;
    }

    /// <summary>
    /// A Ui object with an Image and a Button, the form passed to Host.ClickButton.
    /// </summary>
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
        // The current-profile card needs a text field for the name.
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
        // Slots are added in order, so ui.profiles[i] is slot i, and each one points back at the
        // screen.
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
        // The listeners are attached by the test after EndScene, so pressing these buttons calls
        // RemoveProfile and SelectProfile directly.
        ui.deleteProfileButton.GetComponent<Button>().onClick.AddListener(ui.RemoveProfile);
        ui.selectProfileButton.GetComponent<Button>().onClick.AddListener(ui.SelectProfile);
        // Two frames let the scene's start-up run before any assert.
        Host.RunFrames(2);
    }

    [Fact]
    public void AnAddedProfileIsSavedAndReadBackSelectedAfterARestart()
    {
        BuildProfileScene();
        // A fresh data folder yields one default profile, Ana, already active.
        Assert.Equal("Ana", BG_ProfileData.Instance.profileName);

        // AddProfile writes the name list straight to the allProfiles key.
        BG_ProfilesController.Instance.AddProfile("Bob", Difficulty.HARD);
        Assert.Equal(new[] { "Ana", "Bob" }, PlayerPrefsX.GetStringArray("allProfiles"));

        // Quit, Reset and the same data folder act as a restart, so the rebuilt scene reads only
        // what was saved.
        Host.Quit();
        Host.Reset();
        Host.SetDataFolder(dataFolder);
        BuildProfileScene();
        // Names and difficulties come back in order, and Bob, added last, comes back as the active
        // profile at HARD.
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
        // The field's change event is wired by hand to OnInputChange, which decides whether the
        // create button accepts presses.
        screen.textInput.onValueChanged.AddListener(_ => screen.OnInputChange());
        screen.greenButton.GetComponent<Button>().onClick.AddListener(difficulty.CreateNewProfile);

        screen.ShowScreen();
        Host.Run(0.7f);
        // After the 0.7 s show, an empty field makes ClickButton report false.
        Assert.False(Host.ClickButton(screen.greenButton));

        // Typing a name and then clearing it turns the button off again, and no profile is added.
        screen.textInput.text = "Zoe";
        screen.textInput.text = "";
        Assert.False(Host.ClickButton(screen.greenButton));
        Assert.Single(BG_ProfilesController.Instance.profileNames);

        // With text present the press creates Zoe, who takes MEDIUM from the difficulty
        // controller.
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
        // The inventory keys are the profile name followed by LocalUserInventory; two are set so
        // the test can see that only Bob's is dropped.
        PlayerPrefs.SetString("AnaLocalUserInventory", "{}");
        PlayerPrefs.SetString("BobLocalUserInventory", "{}");

        // Slot 1 holds Bob; choosing it and pressing select makes him active before the delete.
        ui.profiles[1].SelectProfile(1);
        Host.ClickButton(ui.selectProfileButton);
        Assert.Equal("Bob", BG_ProfileData.Instance.profileName);
        // The delete acts on the active profile, and two frames let it settle.
        Host.ClickButton(ui.deleteProfileButton);
        Host.RunFrames(2);

        Assert.Equal(new[] { "Ana", "Cid" }, PlayerPrefsX.GetStringArray("allProfiles"));
        // Ana's and Cid's stored difficulties keep their positions; only the first two entries are
        // compared.
        Assert.Equal(new[] { 0, 1 }, PlayerPrefsX.GetIntArray("allProfilesDificulties").Take(2));
        Assert.False(PlayerPrefs.HasKey("BobLocalUserInventory"));
        Assert.True(PlayerPrefs.HasKey("AnaLocalUserInventory"));
        // With Bob gone, Cid, now the last profile, becomes active at MEDIUM, and the third slot
        // reads Empty slot.
        Assert.Equal("Cid", BG_ProfileData.Instance.profileName);
        Assert.Equal(Difficulty.MEDIUM, BG_ProfileData.Instance.difficulty);
        Assert.Equal("Empty slot", ui.profileThreeText.GetComponent<TextMeshProUGUI>().text);
    }

    [Fact]
    public void TheProfilesScreenListsTheNamesHighlightsTheActiveOneAndSlidesInAndOut()
    {
        BuildProfileScene();
        BG_ProfilesController.Instance.AddProfile("Bob", Difficulty.HARD);
        Host.RunFrames(2);
        ui.newProfileButton = UiButton("New", ui.transform);
        ui.returnButton = UiButton("Return", ui.transform);
        // All four buttons start at zero scale so the scale-in can be observed.
        foreach (GameObject b in new[] { ui.newProfileButton, ui.deleteProfileButton, ui.selectProfileButton, ui.returnButton })
        {
            b.transform.localScale = Vector3.zero;
        }

        ui.ShowProfilesScreen();
        // At 0.3 s the new button is full size while return is still at zero, so the buttons grow
        // one after another.
        Host.Run(0.3f);
        Assert.Equal(Vector3.one, ui.newProfileButton.transform.localScale);
        Assert.Equal(Vector3.zero, ui.returnButton.transform.localScale);
        // By 0.8 s the names are filled in, the third slot is empty, Bob's highlight is on, the
        // panel is at x 505, return has grown and select is enabled.
        Host.Run(0.5f);
        Assert.Equal(new[] { "Ana", "Bob", "Empty slot" }, new[] { ui.profileOneText, ui.profileTwoText, ui.profileThreeText }.Select(t => t.GetComponent<TextMeshProUGUI>().text));
        Assert.True(ui.profileTwoSelection.activeSelf);
        Assert.False(ui.profileOneSelection.activeSelf);
        Assert.Equal(505, ui.allProfiles.GetComponent<RectTransform>().anchoredPosition.x);
        Assert.Equal(Vector3.one, ui.returnButton.transform.localScale);
        Assert.True(ui.selectProfileButton.GetComponent<Button>().interactable);

        // Hiding for 0.8 s moves the panel to x -130 and shrinks return back to zero.
        ui.HideProfilesScreen();
        Host.Run(0.8f);
        Assert.Equal(-130, ui.allProfiles.GetComponent<RectTransform>().anchoredPosition.x);
        Assert.Equal(Vector3.zero, ui.returnButton.transform.localScale);
    }

    [Fact]
    public void AnEmptySlotCannotBeSelectedAndAFilledOneIsSelectedAndRemembered()
    {
        BuildProfileScene();
        BG_ProfilesController.Instance.AddProfile("Bob", Difficulty.HARD);
        Host.RunFrames(2);

        // Nothing is chosen yet, so select is not interactable, and choosing the empty slot 2
        // keeps it unclickable.
        Assert.False(ui.selectProfileButton.GetComponent<Button>().interactable);
        ui.profiles[2].SelectProfile(2);
        Assert.False(Host.ClickButton(ui.selectProfileButton));

        // Choosing Ana and then the empty slot leaves Ana's highlight on, because the empty slot
        // takes no selection.
        ui.profiles[0].SelectProfile(0);
        ui.profiles[2].SelectProfile(2);
        Assert.True(ui.profileOneSelection.activeSelf);
        Assert.False(ui.profileThreeSelection.activeSelf);
        // Pressing select makes Ana active at EASY, stores her name under lastSelectedProfile and
        // sets profileSelected.
        Assert.True(Host.ClickButton(ui.selectProfileButton));
        Host.RunFrames(2);
        Assert.Equal("Ana", BG_ProfileData.Instance.profileName);
        Assert.Equal(Difficulty.EASY, BG_ProfileData.Instance.difficulty);
        Assert.Equal("Ana", PlayerPrefs.GetString("lastSelectedProfile"));
        Assert.True(BG_ProfilesController.Instance.profileSelected);
    }

    [Fact]
    public void TheChosenDifficultyBoxGoesWithTheNewProfileADuplicateNameGetsASuffixAndAFifthIsRefused()
    {
        BuildProfileScene();
        BG_DifficultySelectionController difficulty = Make<BG_DifficultySelectionController>("Difficulty");
        difficulty.difficultyWindow = Ui("Window");
        foreach (string field in new[] { "easyCheckmark", "easyGlow", "mediumCheckmark", "mediumGlow", "hardCheckmark", "hardGlow" })
        {
            // The six markers are assigned by field name through the base Set helper.
            Set(difficulty, field, new GameObject(field));
        }
        // Three boxes, at indexes 0 to 2 in difficultyBoxes.
        for (int i = 0; i < 3; i++)
        {
            BG_ProfilesScreenDifficulty box = Ui("Box" + i).AddComponent<BG_ProfilesScreenDifficulty>();
            box.controller = difficulty;
            difficulty.difficultyBoxes.Add(box);
        }

        difficulty.ShowDifficultyScreen();
        // Showing the screen starts at MEDIUM; SelectBox(2) switches to HARD, turning on its
        // checkmark and glow while the checked medium and easy markers are off.
        Assert.Equal(Difficulty.MEDIUM, difficulty.currentDifficulty);
        difficulty.difficultyBoxes[2].SelectBox(2);
        Assert.True(difficulty.hardCheckmark.activeSelf && difficulty.hardGlow.activeSelf);
        Assert.False(difficulty.mediumCheckmark.activeSelf || difficulty.easyGlow.activeSelf);
        // A name already taken gets 2 appended, and the new profile takes the chosen HARD.
        BG_ProfilesController.Instance.newProfileName = "Ana";
        difficulty.CreateNewProfile();
        Host.RunFrames(2);
        Assert.Equal(new[] { "Ana", "Ana2" }, PlayerPrefsX.GetStringArray("allProfiles"));
        Assert.Equal(Difficulty.HARD, BG_ProfileData.Instance.difficulty);

        // Cid and Dan make four profiles, so showing the new-profile screen scales in the
        // no-more-room screen and leaves the input screen at zero.
        BG_ProfilesController.Instance.AddProfile("Cid", Difficulty.EASY);
        BG_ProfilesController.Instance.AddProfile("Dan", Difficulty.EASY);
        BG_ProfilesScreenNewProfile screen = Make<BG_ProfilesScreenNewProfile>("NewProfile");
        screen.inputScreen = Ui("Input");
        screen.noMoreRoomScreen = Ui("NoMoreRoom");
        screen.inputScreen.transform.localScale = screen.noMoreRoomScreen.transform.localScale = Vector3.zero;
        screen.textInput = Ui("Field").AddComponent<TMP_InputField>();
        screen.text = Ui("FieldText").AddComponent<TextMeshProUGUI>();
        screen.greenButton = UiButton("Create", null);
        screen.ShowScreen();
        Host.Run(0.7f);
        Assert.Equal(Vector3.one, screen.noMoreRoomScreen.transform.localScale);
        Assert.Equal(Vector3.zero, screen.inputScreen.transform.localScale);
    }

    [Fact]
    public void TheQuitScreenScalesInAndItsButtonQuitsTheApplication()
    {
        // This test needs no profile scene; the quit screen starts at zero scale.
        BG_ProfilesScreenQuit quit = Make<BG_ProfilesScreenQuit>("Quit");
        quit.quitScreen = Ui("QuitScreen");
        quit.quitScreen.transform.localScale = Vector3.zero;
        GameObject yes = UiButton("Yes", quit.quitScreen.transform);
        yes.GetComponent<Button>().onClick.AddListener(quit.QuitGame);

        // The quit screen is full size by 0.4 s, and QuitRequested becomes true only on the yes
        // press.
        quit.ShowQuitScreen();
        Host.Run(0.4f);
        Assert.Equal(Vector3.one, quit.quitScreen.transform.localScale);
        Assert.False(Host.QuitRequested);
        Host.ClickButton(yes);
        Assert.True(Host.QuitRequested);
    }

    [Fact]
    public void TheLanguagePanelOpensAfterItsDelayWithTheListInPlaceAndClosesAgain()
    {
        BG_ProfilesScreenLanguages languages = Make<BG_ProfilesScreenLanguages>("Languages");
        languages.holder = Ui("Holder");
        languages.holder.transform.localScale = Vector3.zero;
        languages.listHolder = Ui("List").GetComponent<RectTransform>();
        languages.listHolder.gameObject.SetActive(false);

        // With a 0.5 s delay the list is still hidden at 0.4 s, and by 0.9 s it is shown at (350,
        // 0) with the holder at full scale.
        languages.ShowLanguages(0.5f);
        Host.Run(0.4f);
        Assert.False(languages.listHolder.gameObject.activeSelf);
        Host.Run(0.5f);
        Assert.True(languages.listHolder.gameObject.activeSelf);
        Assert.Equal(new Vector2(350, 0), languages.listHolder.anchoredPosition);
        Assert.Equal(Vector3.one, languages.holder.transform.localScale);

        // Hiding with a 0.2 s delay: after 0.6 s the list is off and the holder's scale is zero on
        // x and z and one on y.
        languages.HideLanguages(0.2f);
        Host.Run(0.6f);
        Assert.False(languages.listHolder.gameObject.activeSelf);
        Assert.Equal(new Vector3(0, 1, 0), languages.holder.transform.localScale);
    }

    [Fact]
    public void TheProfilesWindowShowsOneRowPerProfile()
    {
        BuildProfileScene();
        BG_ProfilesController.Instance.AddProfile("Bob", Difficulty.HARD);
        GameObject content = Ui("Content");
        // The one template row under the content.
        BgProfileElement row = Ui("Row", content.transform).AddComponent<BgProfileElement>();
        row.profileName = Ui("RowName", row.transform).AddComponent<TextMeshProUGUI>();
        GameObject window = Ui("Window");
        // The window is created inactive so that controller, element and content are all set
        // before it is enabled.
        window.SetActive(false);
        BgProfilesWindow list = window.AddComponent<BgProfilesWindow>();
        list.controller = BG_ProfilesController.Instance;
        list.element = row;
        list.contentGO = content;

        // Enabling the window fills the content; GetComponentsInChildren counts the template row
        // too, and exactly two rows read Ana and Bob.
        window.SetActive(true);
        Assert.Equal(new[] { "Ana", "Bob" }, content.GetComponentsInChildren<BgProfileElement>().Select(e => e.profileName.text));
    }
}
