// Settings, language, audio, quit and extras.
using System;
using System.Collections.Generic;
using System.IO;
using TMPro;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;
using UnityStandIn;
using Xunit;

/// <summary>
/// Each test builds a small scene through Host and drives it by clicks, key presses or direct
/// calls. It then checks PlayerPrefs, mixer snapshots, shown objects, texts, recorded links or
/// written files. The fields hold the audio scene that BuildAudioScene makes for the tests that use
/// it.
/// </summary>
public class SettingsTests : GameTest
{
    private AudioMixer mixer;
    private MixerController mixerController;
    /// <summary>
    /// Set by BuildAudioScene, and set again by the pause dialog test to its own dialog.
    /// </summary>
    private SettingsDialog settings;
    private GameObject soundButton;
    private GameObject musicButton;

    /// <summary>
    /// Every UI object gets a RectTransform. SetParent with false keeps the object's local
    /// position, rotation and scale, and a null parent leaves it at the scene root.
    /// </summary>
    private static GameObject Ui(string name, Transform parent = null)
    {
        GameObject go = new GameObject(name, typeof(RectTransform));
        go.transform.SetParent(parent, false);
        return go;
    }

    private static Button UiButton(string name, Transform parent)
    {
        GameObject go = Ui(name, parent);
        // The Image is added before the Button on the same object, which is the usual make-up of a
        // clickable Unity UI button.
        go.AddComponent<Image>();
        return go.AddComponent<Button>();
    }

    /// <summary>A program start: the sound managers and the pause dialog with its switches wired as the Inspector does.</summary>
    private void BuildAudioScene()
    {
        // Statics start over with a new program.
        SoundManager.soundOn = true;
        // Both flags start on, so any off state seen after a rebuild can only have been read from
        // saved keys.
        SoundManager.musicOn = true;
        Host.BeginScene();
        Make<LevelManager>("LevelManager");
        Make<BgLevelChoseMainHub>("LevelOrder");
        Make<SoundManager>("SoundManager");
        // Six snapshots and no groups. The controller gets each one by name below, so a snapshot
        // compared later is the same object held in its field.
        mixer = Host.CreateAudioMixer("Mixer", new[] { "Standard", "MusicOff", "SoundOff", "AllOff", "Dialog", "MusicOnDialog" }, null);
        mixerController = Make<MixerController>("MixerController");
        mixerController.audioMixer = mixer;
        mixerController.standardSnapshot = mixer.FindSnapshot("Standard");
        mixerController.musicOffSnapshot = mixer.FindSnapshot("MusicOff");
        mixerController.soundOffSnapshot = mixer.FindSnapshot("SoundOff");
        mixerController.allOffSnapshot = mixer.FindSnapshot("AllOff");
        mixerController.standardDialogSnapshot = mixer.FindSnapshot("Dialog");
        mixerController.musicOnDialogSnapshot = mixer.FindSnapshot("MusicOnDialog");
        // The dialog's buttons and its four icon objects are all children of its own transform.
        settings = Ui("SettingsDialog").AddComponent<SettingsDialog>();
        Transform t = settings.transform;
        settings.closeButton = UiButton("Close", t);
        settings.continueButton = UiButton("Continue", t);
        settings.homeButton = UiButton("Home", t);
        settings.soundOn = Ui("SoundOn", t);
        settings.soundOff = Ui("SoundOff", t);
        settings.musicOn = Ui("MusicOn", t);
        settings.musicOff = Ui("MusicOff", t);
        Button sound = UiButton("SoundButton", t);
        // The toggles hang on the buttons' onClick, so the tests switch sound and music by
        // clicking, as a player would.
        sound.onClick.AddListener(settings.ToggleSound);
        soundButton = sound.gameObject;
        Button music = UiButton("MusicButton", t);
        music.onClick.AddListener(settings.ToggleMusic);
        musicButton = music.gameObject;
        Host.EndScene();
        // One step after EndScene lets the managers start before the first check.
        Host.Step();
    }

    [Fact]
    public void SwitchingSoundAndMusicSavesTheKeyMovesTheMixerAndIsReadBackAfterARestart()
    {
        BuildAudioScene();
        // With both switches on, the mixer sits on the Standard snapshot.
        Assert.Same(mixerController.standardSnapshot, Host.CurrentSnapshot(mixer));

        Host.ClickButton(soundButton);
        // Turning sound off removes the SoundOn key instead of storing a false value, so only the
        // key's presence marks sound as on.
        Assert.False(PlayerPrefs.HasKey("SoundOn"));
        Assert.Same(mixerController.soundOffSnapshot, Host.CurrentSnapshot(mixer));
        Host.ClickButton(soundButton);
        // Turning sound back on writes the key again and returns the mixer to Standard.
        Assert.True(PlayerPrefs.HasKey("SoundOn"));
        Assert.Same(mixerController.standardSnapshot, Host.CurrentSnapshot(mixer));

        Host.ClickButton(musicButton);
        Assert.False(PlayerPrefs.HasKey("MusicOn"));
        // Turning only the music off moves the mixer to MusicOff.
        Assert.Same(mixerController.musicOffSnapshot, Host.CurrentSnapshot(mixer));

        // Save is called before the reset because the restarted scene is expected to read the keys
        // written so far from dataFolder.
        PlayerPrefs.Save();
        Host.Reset();
        Host.SetDataFolder(dataFolder);
        BuildAudioScene();
        // BuildAudioScene sets both flags to true first, so musicOn being false here can only come
        // from the missing MusicOn key.
        Assert.False(SoundManager.musicOn);
        Assert.True(SoundManager.soundOn);
        Assert.Same(mixerController.musicOffSnapshot, Host.CurrentSnapshot(mixer));
        // The dialog's icons also show the saved state at start: the music-off icon is shown and
        // the music-on icon hidden.
        Assert.True(settings.musicOff.activeSelf && !settings.musicOn.activeSelf);

        Host.ClickButton(musicButton);
        Assert.True(PlayerPrefs.HasKey("MusicOn"));
        Assert.Same(mixerController.standardSnapshot, Host.CurrentSnapshot(mixer));
    }

    private static LanguagesSO Language(string id)
    {
        LanguagesSO language = ScriptableObject.CreateInstance<LanguagesSO>();
        language.languageID = id;
        // Both languages use the newer XML format.
        language.isNewXMLFormat = true;
        return language;
    }

    [Fact]
    public void PickingALanguageShowsTheTextsInItAndRaisesTheChange()
    {
        ScriptableText line = ScriptableObject.CreateInstance<ScriptableText>();
        line.SetData(2, "Settings");
        ScriptableTextContainer container = ScriptableObject.CreateInstance<ScriptableTextContainer>();
        container.scriptableTexts.Add(line);
        // English is added before German, and the manager is expected to start in English.
        container.languagesSos.Add(Language("English"));
        container.languagesSos.Add(Language("German"));

        Host.BeginScene();
        LanguageManager manager = Make<LanguageManager>("LanguageManager");
        manager.sTextContainer = container;
        TextMeshProUGUI text = Ui("Title").AddComponent<TextMeshProUGUI>();
        text.gameObject.AddComponent<LocalizeMe>().textContainer = line;
        Transform languages = Ui("Languages").transform;
        Button german = UiButton("German", languages);
        BgLanguagePick pick = german.gameObject.AddComponent<BgLanguagePick>();
        pick.languagesParent = languages.gameObject;
        // The button passes the language id to ChangeLanguage as a string.
        german.onClick.AddListener(() => pick.ChangeLanguage("German"));
        Host.EndScene();
        // Two frames let the manager load and the LocalizeMe text take its first value before the
        // check.
        Host.RunFrames(2);
        Assert.Equal("English", manager.gameLanguage);

        List<string> raised = new List<string>();
        // The handler is kept in a variable so the finally block removes the same handler it
        // added. Left on the static event, it would outlive this test.
        Action<string> onChange = raised.Add;
        LanguageManager.OnChangeLanguage += onChange;
        try
        {
            Host.ClickButton(german.gameObject);
            // Two more frames run after the click, so the new language's texts are in place before
            // they are read.
            Host.RunFrames(2);
        }
        finally
        {
            LanguageManager.OnChangeLanguage -= onChange;
        }

        // The title now holds the German text, the manager's language is German, and the event was
        // raised once with that id.
        Assert.Equal("Einstellungen", text.text);
        Assert.Equal("German", manager.gameLanguage);
        Assert.Equal(new[] { "German" }, raised);
    }

    [Fact]
    public void TheHubSettingsSwitchSoundButShowTheSavedStateOnlyWhenOpenedAndHoldTheSpinWheelWhileOpen()
    {
        BuildAudioScene();
        GameObject dialog = Ui("MainSettings");
        // The object stays inactive while its component is added and wired, so the dialog first
        // enables only when set active, with its icons already in place.
        dialog.SetActive(false);
        MainSettingsDialog main = dialog.AddComponent<MainSettingsDialog>();
        main.soundOn = Ui("SoundOn", dialog.transform);
        main.soundOff = Ui("SoundOff", dialog.transform);
        main.musicOn = Ui("MusicOn", dialog.transform);
        main.musicOff = Ui("MusicOff", dialog.transform);
        Button sound = UiButton("SoundButton", dialog.transform);
        sound.onClick.AddListener(main.ToggleSound);
        dialog.SetActive(true);
        // Opened with sound on, the on icon shows. spinWheel stays 0 while the dialog is open.
        Assert.True(main.soundOn.activeSelf && !main.soundOff.activeSelf);
        Assert.Equal(0, PlayerPrefs.GetInt("spinWheel"));

        Host.ClickButton(sound.gameObject);
        Assert.False(SoundManager.soundOn);
        // The click turns sound off, removes the key and moves the mixer to SoundOff at once.
        Assert.False(PlayerPrefs.HasKey("SoundOn"));
        Assert.Same(mixerController.soundOffSnapshot, Host.CurrentSnapshot(mixer));
        // The click does not change the icons: the sound-on icon still shows until the dialog is
        // opened again.
        Assert.True(main.soundOn.activeSelf);

        dialog.SetActive(false);
        // Closing the dialog stores 1 under spinWheel.
        Assert.Equal(1, PlayerPrefs.GetInt("spinWheel"));
        dialog.SetActive(true);
        // Reopening reads the saved state and now shows the off icon.
        Assert.True(main.soundOff.activeSelf && !main.soundOn.activeSelf);
    }

    /// <summary>The sound manager with clips of 10 s under the given labels, and the mixer it routes them to.</summary>
    private static void BuildSounds(params (string clip, string label)[] clips)
    {
        // Both flags are set back to on, as in BuildAudioScene.
        SoundManager.soundOn = true;
        SoundManager.musicOn = true;
        foreach ((string clip, string label) in clips)
        {
            // Each clip holds 100000 samples in one channel at 10000 Hz, so 100000 / 10000 gives
            // 10 seconds. It is registered under its own name and its label.
            Host.RegisterAddressable(clip, AudioClip.Create(clip, 100000, 1, 10000, false), label);
        }
        // One Standard snapshot, plus two groups named after the labels the clips use: UISounds
        // and Music.
        AudioMixer audio = Host.CreateAudioMixer("Mixer", new[] { "Standard" }, new[] { "UISounds", "Music" });
        Make<SoundManager>("SoundManager").defaultAudioMixer = audio;
        Make<MixerController>("MixerController").standardSnapshot = audio.FindSnapshot("Standard");
    }

    /// <summary>
    /// Asks the sound manager for the source of the given item and reads whether it is playing.
    /// </summary>
    private static bool Playing(SoundItem item) => SoundManager.instance.GetSoundFromID(item).isPlaying;

    [Fact]
    public void ThePauseDialogLoopsItsSoundAndHoldsTheHelpTimersUntilItCloses()
    {
        Host.BeginScene();
        Make<LevelManager>("LevelManager");
        Make<BgLevelChoseMainHub>("LevelOrder");
        BuildSounds(("pause_bubbles_loop", "UISounds"), ("pause_click_out", "UISounds"));
        // The gameplay screen is present but disabled.
        Make<GameplayScreen>("GameplayScreen").enabled = false;
        Make<BG_PCHelpEventListener>("HelpEvents");
        GameObject dialog = Ui("SettingsDialog");
        // The dialog stays inactive until its fields are set, so the test controls when it opens.
        dialog.SetActive(false);
        settings = dialog.AddComponent<SettingsDialog>();
        settings.closeButton = UiButton("Close", dialog.transform);
        settings.continueButton = UiButton("Continue", dialog.transform);
        settings.homeButton = UiButton("Home", dialog.transform);
        // All four icons are one shared object, since this test never checks them.
        settings.soundOn = settings.soundOff = settings.musicOn = settings.musicOff = Ui("Icon", dialog.transform);
        Host.EndScene();
        // 0.2 seconds of frames run before the dialog is opened.
        Host.Run(0.2f);
        List<string> timers = new List<string>();
        // Both handlers append to one list, so the test can check that pause comes before resume.
        BG_PCHelpEventListener.TimerPause pause = () => timers.Add("pause");
        BG_PCHelpEventListener.TimerResume resume = () => timers.Add("resume");
        BG_PCHelpEventListener.OnTimerPause += pause;
        BG_PCHelpEventListener.OnTimerResume += resume;
        try
        {
            dialog.SetActive(true);
            Host.Step();
            // One step after opening, the bubbles loop is playing and the help timers have been
            // paused once.
            Assert.True(Playing(SoundItem.pause_bubbles_loop));
            Assert.Equal(new[] { "pause" }, timers);

            Host.ClickButton(settings.continueButton.gameObject);
            // Continue plays the click-out sound at once. 0.6 seconds later the loop has stopped.
            Assert.True(Playing(SoundItem.pause_click_out));
            Host.Run(0.6f);
            Assert.False(Playing(SoundItem.pause_bubbles_loop));
            dialog.SetActive(false);
            // Resume is raised only once the dialog object is deactivated, not on the click.
            Host.Step();
            Assert.Equal(new[] { "pause", "resume" }, timers);
        }
        finally
        {
            // The handlers come off the static events even when an assertion fails.
            BG_PCHelpEventListener.OnTimerPause -= pause;
            BG_PCHelpEventListener.OnTimerResume -= resume;
        }
    }

    [Fact]
    public void TheOlderLocalizationReadsTheDeviceLanguageOnceAndSwitchesEveryTextItsScaleAndFont()
    {
        // Two XML resources share the title tag: the English title at scale 1 and the German one
        // at scale 0.8.
        Host.RegisterResource("Lokalization/English", new TextAsset("<root><title scale=\"1\">Settings</title></root>"));
        Host.RegisterResource("Lokalization/German", new TextAsset("<root><title scale=\"0.8\">Einstellungen</title></root>"));
        // The device reports German, and the controller is expected to store it under the language
        // key on its first start.
        Host.SystemLanguage = SystemLanguage.German;
        Font fallback = new Font("Default"), german = new Font("German");
        Host.BeginScene();
        LanguageControllerNew controller = Make<LanguageControllerNew>("LanguageController");
        // There is one font for German and one under "default". The test expects the default font
        // for English, which has no entry of its own.
        controller.fonts = new List<LanguageFont> { new LanguageFont { language = "default", font = fallback }, new LanguageFont { language = "German", font = german } };
        Text text = Ui("Title").AddComponent<Text>();
        text.gameObject.AddComponent<LocalizedText>().xmlTag = "title";
        // The switch button has no parent, and its click calls SetOppositeLang.
        Button opposite = UiButton("SwitchLanguage", null);
        opposite.onClick.AddListener(controller.SetOppositeLang);
        Host.EndScene();
        Host.Step();
        Assert.Equal("German", PlayerPrefs.GetString("language"));
        Assert.Equal("Einstellungen", text.text);
        // The tag's scale of 0.8 is applied to x and y, while z stays 1.
        Assert.Equal(new Vector3(0.8f, 0.8f, 1), text.transform.localScale);
        Assert.Same(german, text.font);

        Host.ClickButton(opposite.gameObject);
        // The opposite of German is English. The static language, the text, a scale of one and the
        // default font all follow.
        Assert.Equal("English", LanguageControllerNew.language);
        Assert.Equal("Settings", text.text);
        Assert.Equal(Vector3.one, text.transform.localScale);
        Assert.Same(fallback, text.font);
    }

    [Fact]
    public void EscapeAsksBeforeQuittingButNotDuringACutsceneAndYesQuits()
    {
        // The intro is marked as shown before the scene is built.
        PlayerPrefs.SetString("introShown", "introShown");
        Host.BeginScene();
        // The camera is tagged MainCamera, the tag that Unity's Camera.main looks up.
        new GameObject("Main Camera").AddComponent<Camera>().tag = "MainCamera";
        Make<BG_ProfileData>("ProfileData");
        Make<BgDayController>("BgDayController");
        Make<LevelManager>("LevelManager");
        Make<BgLevelChoseMainHub>("LevelOrder");
        Make<Interfaces.Interactable.InteractableObjectEvents>("InteractableObjectEvents");
        // The zoom controller gets an empty object as its content.
        Make<ZoomZoneController>("ZoomZoneController").contentObj = new GameObject("Environment");
        Make<InputManager>("InputManager");
        Transform canvas = Ui("Canvas").transform;
        // The dialogs update before UIManager, so the press that opens the quit dialog does not also close it.
        foreach (DialogIDs id in new[] { DialogIDs.CutsceneDialog, DialogIDs.AreYouSureQuitDialog })
        {
            // Each dialog is named after its id and has a Panel child with an Animator.
            DialogInstance dialog = Ui(id.ToString(), canvas).AddComponent<DialogInstance>();
            dialog.dialogInstanceId = id;
            Ui("Panel", dialog.transform).AddComponent<Animator>();
        }
        Make<UIManager>("UIManager").gameplayBlocker = Ui("GameplayBlocker", canvas);
        Button yes = UiButton("Yes", canvas);
        // The Yes button's click calls ApplicationQuit on a BgQuitDialog added to the same object.
        yes.onClick.AddListener(yes.gameObject.AddComponent<BgQuitDialog>().ApplicationQuit);
        Host.EndScene();
        Host.Step();
        UIManager ui = UIManager.instance;

        // The cutscene dialog is opened through the showDialog event, and then given a step.
        ui.showDialog.Invoke(DialogIDs.CutsceneDialog);
        Host.Step();
        Escape();
        // Pressing Escape during the cutscene leaves the quit dialog closed.
        Assert.DoesNotContain(DialogIDs.AreYouSureQuitDialog, ui.currentlyOpenDialogs);
        ui.closeDialog.Invoke(DialogIDs.CutsceneDialog);
        // The cutscene is closed, and half a second of frames runs before the next press.
        Host.Run(0.5f);

        Escape();
        Assert.Contains(DialogIDs.AreYouSureQuitDialog, ui.currentlyOpenDialogs);
        // Escape opens the quit dialog but does not request a quit by itself; only the Yes button
        // does.
        Assert.False(Host.QuitRequested);
        Host.ClickButton(yes.gameObject);
        Assert.True(Host.QuitRequested);
    }

    private static void Escape()
    {
        // The key is held for one step and then released, after which 0.2 seconds of frames run so
        // the press is handled.
        Host.KeyDown(KeyCode.Escape);
        Host.Step();
        Host.KeyUp(KeyCode.Escape);
        Host.Run(0.2f);
    }

    [Fact]
    public void TheSettingsAndCreditsLinksOpenTheirPagesAndPrivacyOnlyInTheProVersion()
    {
        GameObject dialog = Ui("MainSettings");
        dialog.SetActive(false);
        // No scene is built here. The dialog stays inactive, and only its OpenURL is called.
        MainSettingsDialog main = dialog.AddComponent<MainSettingsDialog>();
        GameDetails.GameDetails details = ScriptableObject.CreateInstance<GameDetails.GameDetails>();
        details.creditsLink = "https://example.com/credits";
        details.proVersionPrivacyLink = "https://example.com/privacy";

        main.OpenURL("https://example.com/terms");
        details.OpenCreditsLink();
        details.OpenPrivacy();
        // Privacy opened nothing while isProVersion was false, so only two links are recorded.
        Assert.Equal(2, Host.OpenedUrls.Count);
        details.isProVersion = true;
        details.OpenPrivacy();
        // Once isProVersion is set, the privacy link is recorded after the terms and credits
        // links, in call order.
        Assert.Equal(new[] { "https://example.com/terms", "https://example.com/credits", "https://example.com/privacy" }, Host.OpenedUrls);
    }

    private static Sprite Picture(string name)
    {
        // Each picture is a 4 by 4 texture with a sprite covering all of it, named like the field
        // it fills.
        Sprite sprite = Sprite.Create(new Texture2D(4, 4), new Rect(0, 0, 4, 4), Vector2.zero);
        sprite.name = name;
        return sprite;
    }

    [Fact]
    public void TheWallpapersShowInTwoPagesOfFourFullScreenOnATapAndTheShownOneIsSaved()
    {
        Host.BeginScene();
        Make<Camera>("Main Camera").tag = "MainCamera";
        Make<InputManager>("InputManager");
        Make<HOLevelOrder>("HOLevelOrder");
        // The zoom controller and the UI manager are present but disabled.
        Make<ZoomZoneController>("ZoomZoneController").enabled = false;
        Make<UIManager>("UIManager").enabled = false;
        GameObject dialog = Ui("WallpapersDialog");
        // The dialog stays inactive until it is wired, then opens with SetActive(true).
        dialog.SetActive(false);
        BgWallpapersController wallpapers = dialog.AddComponent<BgWallpapersController>();
        Sprite[] pictures = new Sprite[8];
        wallpapers.fullscreenWallpaperGO = new List<GameObject>();
        for (int i = 0; i < 8; i++)
        {
            pictures[i] = Picture("wallpaper_" + (i + 1));
            // The fields wallpaper_1 to wallpaper_8 are filled by name with the eight pictures, in
            // order.
            Set(wallpapers, "wallpaper_" + (i + 1), pictures[i]);
            GameObject full = Ui("Fullscreen" + i, dialog.transform);
            full.AddComponent<Image>().sprite = pictures[i];
            // Every full-screen wallpaper starts at scale zero, and the one being shown is
            // expected at scale one.
            full.AddComponent<BgFullscreenWallpaper>().transform.localScale = Vector3.zero;
            wallpapers.fullscreenWallpaperGO.Add(full);
        }
        Button[] thumbnails = new Button[4];
        for (int i = 0; i < 4; i++)
        {
            thumbnails[i] = UiButton("Thumbnail" + i, dialog.transform);
            BgWallpaper thumbnail = thumbnails[i].gameObject.AddComponent<BgWallpaper>();
            thumbnail.controller = wallpapers;
            thumbnails[i].onClick.AddListener(thumbnail.ShowFullScreen);
            // Fills the fields thumbnail_1 to thumbnail_4. Each thumbnail's click calls
            // ShowFullScreen on its own BgWallpaper.
            Set(wallpapers, "thumbnail_" + (i + 1), thumbnail.gameObject);
        }
        wallpapers.previousPage = Ui("Previous", dialog.transform);
        wallpapers.nextPage = Ui("Next", dialog.transform);
        wallpapers.downloadToDisk = Ui("Downloaded", dialog.transform);
        // The download marker starts at scale zero and is expected at scale one after a save.
        wallpapers.downloadToDisk.AddComponent<BgDownloadedToDisk>().transform.localScale = Vector3.zero;
        Host.EndScene();
        dialog.SetActive(true);
        Host.Run(1f);
        // The first page puts pictures 0 to 3 on the four thumbnails, so after one second the last
        // thumbnail shows pictures[3] at full scale.
        Assert.Same(pictures[3], thumbnails[3].GetComponent<Image>().sprite);
        Assert.Equal(Vector3.one, thumbnails[3].transform.localScale);

        wallpapers.ShowSecondPage();
        Host.Run(1f);
        // The second page starts at picture 4, so thumbnail 1 shows 4 + 1, which is pictures[5],
        // named wallpaper_6.
        Assert.Same(pictures[5], thumbnails[1].GetComponent<Image>().sprite);
        Host.ClickButton(thumbnails[1].gameObject);
        Host.Run(1f);
        Assert.Equal(Vector3.one, wallpapers.fullscreenWallpaperGO[5].transform.localScale);
        // Tapping it scales full-screen wallpaper 5 to one, while index 1, the thumbnail's own
        // position, stays at zero.
        Assert.Equal(Vector3.zero, wallpapers.fullscreenWallpaperGO[1].transform.localScale);

        // Off Windows the file goes to the working folder.
        string folder = Directory.GetCurrentDirectory();
        Directory.CreateDirectory(dataFolder);
        // The working folder is moved to dataFolder only for the save, and the finally block
        // restores it.
        Directory.SetCurrentDirectory(dataFolder);
        try
        {
            wallpapers.SaveToDisk("wallpaper_6");
        }
        finally
        {
            Directory.SetCurrentDirectory(folder);
        }
        Host.Run(1f);
        // The saved file is Wallpaper_6.jpg in dataFolder, and it holds the JPG encoding of
        // picture 5's texture.
        Assert.Equal(pictures[5].texture.EncodeToJPG(), File.ReadAllBytes(Path.Combine(dataFolder, "Wallpaper_6.jpg")));
        Assert.Equal(Vector3.one, wallpapers.downloadToDisk.transform.localScale);
    }

    [Fact]
    public void TheMusicPlayerSilencesTheGamePlaysThePickedTrackUntilItIsPickedAgainAndBringsTheMapMusicBack()
    {
        Host.BeginScene();
        // Two clips under the Music label: the map music and the track the player picks.
        BuildSounds(("bg_cq_map_01", "Music"), ("musicclip_bg_cq_gameplay_01", "Music"));
        GameObject dialog = Ui("MusicDialog");
        dialog.SetActive(false);
        // The player sits on an inactive dialog, so it is first enabled by the SetActive below.
        BgTrackSelect player = dialog.AddComponent<BgTrackSelect>();
        player.trackName = Ui("TrackName", dialog.transform).AddComponent<TextMeshProUGUI>();
        player.playPressed = Ui("PlayPressed", dialog.transform);
        player.playPressed.SetActive(false);
        Button track = UiButton("Track1", dialog.transform);
        // The track button selects the track by its shown title.
        track.onClick.AddListener(() => player.SelectTrackOne("The Last Moment"));
        Button play = UiButton("Play", dialog.transform);
        play.onClick.AddListener(player.PlaySelectedSound);
        Host.EndScene();
        Host.Run(0.2f);
        // The map music is started before the dialog opens.
        SoundManager.instance.PlaySound(SoundItem.bg_cq_map_01);

        dialog.SetActive(true);
        // Opening the dialog silences the map music.
        Assert.False(Playing(SoundItem.bg_cq_map_01));
        Host.ClickButton(track.gameObject);
        Host.ClickButton(play.gameObject);
        Host.Run(0.6f);
        Assert.Equal("The Last Moment", player.trackName.text);
        // After the pick and play, the title shows, the track plays and the pressed-play object is
        // active.
        Assert.True(Playing(SoundItem.musicclip_bg_cq_gameplay_01) && player.playPressed.activeSelf);

        // Picking the playing track again stops it and clears the pick: play then does nothing.
        Host.ClickButton(track.gameObject);
        Host.ClickButton(play.gameObject);
        Host.Run(0.6f);
        // The title is cleared, and neither the track nor the pressed-play object remains.
        Assert.Equal("", player.trackName.text);
        Assert.False(Playing(SoundItem.musicclip_bg_cq_gameplay_01) || player.playPressed.activeSelf);

        dialog.SetActive(false);
        Host.Run(0.6f);
        // Closing the dialog and running 0.6 seconds of frames brings the map music back.
        Assert.True(Playing(SoundItem.bg_cq_map_01));
    }
}
