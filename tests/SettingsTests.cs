// Group 18: settings, language, audio, quit and extras.
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;
using UnityStandIn;
using Xunit;

public class SettingsTests : GameTest
{
    private AudioMixer mixer;
    private MixerController mixerController;
    private SettingsDialog settings;
    private GameObject soundButton;
    private GameObject musicButton;

    private static GameObject Ui(string name, Transform parent = null)
    {
        GameObject go = new GameObject(name, typeof(RectTransform));
        go.transform.SetParent(parent, false);
        return go;
    }

    private static Button UiButton(string name, Transform parent)
    {
        GameObject go = Ui(name, parent);
        go.AddComponent<Image>();
        return go.AddComponent<Button>();
    }

    /// <summary>A program start: the sound managers and the pause dialog with its switches wired as the Inspector does.</summary>
    private void BuildAudioScene()
    {
        // Statics start over with a new program.
        SoundManager.soundOn = true;
        SoundManager.musicOn = true;
        Host.BeginScene();
        Make<LevelManager>("LevelManager");
        Make<BgLevelChoseMainHub>("LevelOrder");
        Make<SoundManager>("SoundManager");
        mixer = Host.CreateAudioMixer("Mixer", new[] { "Standard", "MusicOff", "SoundOff", "AllOff", "Dialog", "MusicOnDialog" }, null);
        mixerController = Make<MixerController>("MixerController");
        mixerController.audioMixer = mixer;
        mixerController.standardSnapshot = mixer.FindSnapshot("Standard");
        mixerController.musicOffSnapshot = mixer.FindSnapshot("MusicOff");
        mixerController.soundOffSnapshot = mixer.FindSnapshot("SoundOff");
        mixerController.allOffSnapshot = mixer.FindSnapshot("AllOff");
        mixerController.standardDialogSnapshot = mixer.FindSnapshot("Dialog");
        mixerController.musicOnDialogSnapshot = mixer.FindSnapshot("MusicOnDialog");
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
        sound.onClick.AddListener(settings.ToggleSound);
        soundButton = sound.gameObject;
        Button music = UiButton("MusicButton", t);
        music.onClick.AddListener(settings.ToggleMusic);
        musicButton = music.gameObject;
        Host.EndScene();
        Host.Step();
    }

    [Fact]
    public void SwitchingSoundAndMusicSavesTheKeyMovesTheMixerAndIsReadBackAfterARestart()
    {
        BuildAudioScene();
        Assert.Same(mixerController.standardSnapshot, Host.CurrentSnapshot(mixer));

        Host.ClickButton(soundButton);
        Assert.False(PlayerPrefs.HasKey("SoundOn"));
        Assert.Same(mixerController.soundOffSnapshot, Host.CurrentSnapshot(mixer));
        Host.ClickButton(soundButton);
        Assert.True(PlayerPrefs.HasKey("SoundOn"));
        Assert.Same(mixerController.standardSnapshot, Host.CurrentSnapshot(mixer));

        Host.ClickButton(musicButton);
        Assert.False(PlayerPrefs.HasKey("MusicOn"));
        Assert.Same(mixerController.musicOffSnapshot, Host.CurrentSnapshot(mixer));

        PlayerPrefs.Save();
        Host.Reset();
        Host.SetDataFolder(dataFolder);
        BuildAudioScene();
        Assert.False(SoundManager.musicOn);
        Assert.True(SoundManager.soundOn);
        Assert.Same(mixerController.musicOffSnapshot, Host.CurrentSnapshot(mixer));
        Assert.True(settings.musicOff.activeSelf && !settings.musicOn.activeSelf);

        Host.ClickButton(musicButton);
        Assert.True(PlayerPrefs.HasKey("MusicOn"));
        Assert.Same(mixerController.standardSnapshot, Host.CurrentSnapshot(mixer));
    }

    private static LanguagesSO Language(string id)
    {
        LanguagesSO language = ScriptableObject.CreateInstance<LanguagesSO>();
        language.languageID = id;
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
        german.onClick.AddListener(() => pick.ChangeLanguage("German"));
        Host.EndScene();
        Host.RunFrames(2);
        Assert.Equal("English", manager.gameLanguage);

        List<string> raised = new List<string>();
        Action<string> onChange = raised.Add;
        LanguageManager.OnChangeLanguage += onChange;
        try
        {
            Host.ClickButton(german.gameObject);
            Host.RunFrames(2);
        }
        finally
        {
            LanguageManager.OnChangeLanguage -= onChange;
        }

        Assert.Equal("Einstellungen", text.text);
        Assert.Equal("German", manager.gameLanguage);
        Assert.Equal(new[] { "German" }, raised);
    }
}
