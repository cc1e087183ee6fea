// How a level is loaded.
using System.Collections.Generic;
using Interfaces.Interactable;
using UnityEngine;
using UnityEngine.Audio;
using UnityStandIn;
using Xunit;

/// <summary>
/// Every test here builds its scene through BuildLevelScene, so the three fields below are filled
/// only after that call.
/// </summary>
public class LevelLoadingTests : GameTest
{
    private LevelManager levelManager;
    /// <summary>
    /// Holder for environment prefabs; its type is left at the default, unlike the interactables
    /// holder below.
    /// </summary>
    private AddressablesHolder environment;
    private AddressablesHolder interactables;

    /// <summary>
    /// Content of two levels in world Room01, and the managers that loading reaches before LoadingFinished: two holders
    /// (Environment, Interactables), the loading panel, the sounds and the level order, whose Start spawns the active
    /// level (a new player's first level after the hub). LevelManager starts first, so its Start finds no level set.
    /// </summary>
    private void BuildLevelScene()
    {
        // By the test's asserts, Floor and Door land under Environment and Key and Vase under
        // Interactables, while Sofa, labelled only for Room_02_01, lands under neither.
        Register("Floor", "Room01");
        Register("Door", "Environment", "Room_01_01");
        Register("Key", "Room_01_01");
        Register("Vase", "Interactables");
        Register("Sofa", "Room_02_01");
        // 44100 samples on one channel at 44100 Hz is one second of sound. DialogOpen shares the
        // active level's label and DialogClose belongs to the other level, so only DialogOpen
        // should load.
        Host.RegisterAddressable("DialogOpen", AudioClip.Create("DialogOpen", 44100, 1, 44100, false), "Room_01_01", "FXSounds");
        Host.RegisterAddressable("DialogClose", AudioClip.Create("DialogClose", 44100, 1, 44100, false), "Room_02_01", "FXSounds");

        Host.BeginScene();
        Make<BG_ProfileData>("BG_ProfileData").profileName = "P";
        Make<BgDayController>("BgDayController");
        Make<ReactionController>("ReactionController");
        Make<FirebaseAnalyticsEvents>("FirebaseAnalyticsEvents");
        Make<CameraMoveController>("CameraMoveController").mainCam = Make<Camera>("Main Camera");
        AudioMixer audio = Host.CreateAudioMixer("Mixer", new[] { "Default" }, new[] { "Music", "LevelSounds", "UISounds" });
        MixerController mixer = Make<MixerController>("MixerController");
        // The mixer has a single "Default" snapshot, so all four snapshot fields point at it.
        mixer.standardSnapshot = mixer.musicOffSnapshot = mixer.soundOffSnapshot = mixer.allOffSnapshot = audio.FindSnapshot("Default");
        Make<SoundManager>("SoundManager").defaultAudioMixer = audio;
        LoadingPanel loading = Make<LoadingPanel>("LoadingPanel");
        loading.loadingAnimator = loading.gameObject.AddComponent<Animator>();
        loading.blackScreen = new GameObject("BlackScreen");
        InteractionController level = Make<InteractionController>("Level");
        environment = Make<AddressablesHolder>("Environment", level.transform);
        interactables = Make<AddressablesHolder>("Interactables", level.transform);
        interactables.type = AddressablesHolder.AddressableType.Interactables;
        levelManager = Make<LevelManager>("LevelManager");
        // Both holders are handed to the level manager in this order: environment first, then
        // interactables.
        levelManager.holders = new List<AddressablesHolder> { environment, interactables };
        LevelOrder order = Make<LevelOrder>("LevelOrder");
        // The hub is both the chooser's main hub and the first default level, so Room_01_01 after
        // it is the level expected to load.
        SingleLevel hub = Level("Room_00_00", SingleLevel.Worlds.Room00);
        order.gameObject.AddComponent<BgLevelChoseMainHub>().mainHubLevel = hub;
        order.defaultLevels.Add(hub);
        order.defaultLevels.Add(Level("Room_01_01", SingleLevel.Worlds.Room01));
        order.levelManager = levelManager;
        Host.EndScene();
    }

    /// <summary>
    /// Registers a fresh empty GameObject as the addressable asset under every given label.
    /// </summary>
    private static void Register(string name, params string[] labels)
    {
        Host.RegisterAddressable(name, new GameObject(name), labels);
    }

    /// <summary>
    /// Builds an in-memory level asset whose asset name and levelName are the same string.
    /// </summary>
    private static SingleLevel Level(string levelName, SingleLevel.Worlds world)
    {
        SingleLevel level = ScriptableObject.CreateInstance<SingleLevel>();
        level.name = level.levelName = levelName;
        level.levelWorld = world;
        return level;
    }

    /// <summary>
    /// Enumerating a Transform yields only its direct children in sibling order, so the asserts
    /// check both what was loaded and the order it was parented.
    /// </summary>
    private static string[] Children(Component holder)
    {
        List<string> names = new List<string>();
        foreach (Transform child in holder.transform)
        {
            names.Add(child.name);
        }
        return names.ToArray();
    }

    [Fact]
    public void TheActiveLevelLoadsItsPrefabsUnderTheHoldersAndItsSounds()
    {
        BuildLevelScene();
        // Half a second of running gives the loading time to reach loadingDone before anything is
        // checked.
        Host.Run(0.5f);

        Assert.True(levelManager.loadingDone);
        // Instantiated copies take Unity's "(Clone)" suffix, and Floor before Door is the expected
        // parenting order.
        Assert.Equal(new[] { "Floor(Clone)", "Door(Clone)" }, Children(environment));
        Assert.Equal(new[] { "Key(Clone)", "Vase(Clone)" }, Children(interactables));
        // DialogClose is labelled for Room_02_01, so the sound manager has no clip for it.
        Assert.Null(SoundManager.instance.GetSoundFromID(SoundItem.DialogClose));
        SoundManager.instance.PlaySound(SoundItem.DialogOpen);
        Assert.True(SoundManager.instance.GetSoundFromID(SoundItem.DialogOpen).isPlaying);
    }
}
