// The host's scenes: the builders of the two scenes that the code names, the level assets and the hub's
// content, and the click that stands for the player's pointer. Written for this project; Unity loads these
// from the built scenes and asset bundles, which the project does not have.
using DorbeRia;
using Economy;
using Economy.Inventory;
using Firebase;
using Interfaces;
using Interfaces.Interactable;
using TMPro;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;
using UnityStandIn;

namespace GameHost
{
    public static class Scenes
    {
        public const string ProfileScene = "ProfileScene";
        public const string MainScene = "MainScene";

        /// <summary>
        /// Register sets these and BuildMainScene reads them; if MainScene were built before
        /// Register ran, its level fields would be null.
        /// </summary>
        static SingleLevel hub;
        static SingleLevel firstLevel;

        /// <summary>Registers the scenes (build index 0 and "MainScene", index 1), the levels and the hub's content.</summary>
        public static void Register()
        {
            hub = Level("Room_00_00", SingleLevel.Worlds.Room00);
            firstLevel = Level("Room_01_01", SingleLevel.Worlds.Room01);

            // The hub's content: one prefab under the labels that LevelManager asks for ({Environment, world}).
            GameObject hubContent = new GameObject(hub.levelName);
            // The prefab stays outside any scene, so loading scene 0 and then MainScene does not
            // destroy the object that InstantiateAsync later copies.
            Object.DontDestroyOnLoad(hubContent);
            // Key "Room_00_00" with labels "Environment" and "Room00", so a lookup on
            // {Environment, Room00} that needs every label finds it; no content is registered for
            // Room01, so a lookup on the first level's world finds nothing.
            Host.RegisterAddressable(hub.levelName, hubContent, AddressablesHolder.AddressableType.Environment.ToString(), hub.levelWorld.ToString());

            // LanguageControllerNew reads Resources/Lokalization/<language>; an empty table if the game ships none.
            if (Resources.Load("Lokalization/English") == null)
            {
                // An empty root element gives a table with no entries; it is registered only when
                // the game ships no English file, so a shipped table is never replaced.
                Host.RegisterResource("Lokalization/English", new TextAsset("<root/>"));
            }

            // Program's LoadScene(0) reaches BuildProfileScene through this registration.
            Host.RegisterScene(0, ProfileScene, BuildProfileScene);
            Host.RegisterScene(1, MainScene, BuildMainScene);
        }

        /// <summary>
        /// The player's pointer on the object: a UI click (Button.onClick, pointer handlers), else a press and release
        /// over its collider. False when nothing could take the click.
        /// </summary>
        public static bool Click(GameObject target)
        {
            // UI handlers go first, so an object with both a Button and a Collider2D gets only the
            // UI click.
            if (Host.ClickButton(target))
            {
                return true;
            }
            // Without a 2D collider the press has nothing to hit, and Program then prints that
            // nothing on the object takes a click.
            if (target.GetComponent<Collider2D>() == null)
            {
                return false;
            }
            Host.ClickObject(target);
            return true;
        }

        /// <summary>
        /// name and levelName hold the same string; Register uses levelName as the hub content's
        /// key and its GameObject name.
        /// </summary>
        static SingleLevel Level(string levelName, SingleLevel.Worlds world)
        {
            SingleLevel level = ScriptableObject.CreateInstance<SingleLevel>();
            level.name = levelName;
            level.levelName = levelName;
            level.levelWorld = world;
            return level;
        }

        // ================= scene 0: profiles =================

        static void BuildProfileScene()
        {
            New("BG_ProfileData").AddComponent<BG_ProfileData>();
            // Six snapshots and three groups; the FindSnapshot calls below look up all six
            // snapshots by name, so renaming one here means renaming it there too.
            AudioMixer audioMixer = Host.CreateAudioMixer("Mixer",
                new[] { "DefaultAllOn", "SoundOnMusicOff", "SoundOffMusicOn", "AllOff", "DefaultDialog", "MusicOnDialog" },
                new[] { "Music", "LevelSounds", "UISounds" });
            // SoundManager and MixerController share this one mixer.
            New("SoundManager").AddComponent<SoundManager>().defaultAudioMixer = audioMixer;
            MixerController mixer = New("MixerController").AddComponent<MixerController>();
            mixer.audioMixer = audioMixer;
            mixer.standardSnapshot = audioMixer.FindSnapshot("DefaultAllOn");
            mixer.musicOffSnapshot = audioMixer.FindSnapshot("SoundOnMusicOff");
            mixer.soundOffSnapshot = audioMixer.FindSnapshot("SoundOffMusicOn");
            mixer.allOffSnapshot = audioMixer.FindSnapshot("AllOff");
            mixer.standardDialogSnapshot = audioMixer.FindSnapshot("DefaultDialog");
            mixer.musicOnDialogSnapshot = audioMixer.FindSnapshot("MusicOnDialog");
            New("LanguageController").AddComponent<LanguageControllerNew>();
            New("BG_SceneManager").AddComponent<BG_SceneManager>();
            BG_ProfilesController profiles = New("ProfilesController").AddComponent<BG_ProfilesController>();

            Transform canvas = New("Canvas").AddComponent<Canvas>().transform;
            BG_ProfilesUIController profilesUI = UI("ProfilesScreen", canvas).AddComponent<BG_ProfilesUIController>();
            profilesUI.selectProfileButton = UI("SelectProfileButton", profilesUI.transform);
            profilesUI.selectProfileButton.AddComponent<Button>();
            profilesUI.noProfileSelected = UI("NoProfileSelected", canvas);
            // It is hidden by zero scale rather than SetActive(false), so it stays active and
            // GameObject.Find, which skips inactive objects, can still reach it.
            profilesUI.noProfileSelected.transform.localScale = Vector3.zero;
            // BG_ProfilesController.StartGame runs when the profiles screen closes; nothing else
            // in this scene calls it.
            profilesUI.onCloseProfilesScreen.AddListener(profiles.StartGame);

            BG_ProfilesScreenSelectedProfiles selected = UI("CurrentProfile", canvas).AddComponent<BG_ProfilesScreenSelectedProfiles>();
            // The panel serves as its own CurrentProfile object.
            selected.CurrentProfile = selected.gameObject;
            selected.nameField = UI("ProfileName", selected.transform).AddComponent<TextMeshProUGUI>();

            BG_ProfilesScreenMainButtons mainButtons = UI("MainButtons", canvas).AddComponent<BG_ProfilesScreenMainButtons>();
            mainButtons.playButton = UI("PlayButton", mainButtons.transform);
            // Typing PlayButton on standard input reaches this listener through Host.ClickButton,
            // because the object has a Button and no collider.
            mainButtons.playButton.AddComponent<Button>().onClick.AddListener(profilesUI.CheckIfThereIsProfileSelected);
        }

        // ================= scene 1: MainScene =================

        static void BuildMainScene()
        {
            Camera camera = New("Main Camera").AddComponent<Camera>();
            // The tag lets Camera.main find this camera.
            camera.tag = "MainCamera";
            camera.orthographic = true;
            camera.orthographicSize = 6.21f;
            // Ten units back from the z = 0 plane, looking along +z at the level content.
            camera.transform.position = new Vector3(0f, 0f, -10f);

            Transform canvas = New("Canvas").AddComponent<Canvas>().transform;
            UIManager uiManager = New("UIManager").AddComponent<UIManager>();
            uiManager.uICanvas = canvas.GetComponent<Canvas>();
            uiManager.introObject = UI("Intro", canvas);
            // Intro and GameplayBlocker both start inactive, so GameObject.Find cannot reach them
            // until something activates them.
            uiManager.introObject.SetActive(false);
            uiManager.gameplayBlocker = UI("GameplayBlocker", canvas);
            uiManager.gameplayBlocker.SetActive(false);

            InputManager inputManager = New("InputManager").AddComponent<InputManager>();
            inputManager.staticCamera = camera;

            // BgDayController and EconomyManager share this one inventory asset, so both see the
            // same items.
            UserInventory inventory = ScriptableObject.CreateInstance<UserInventory>();
            BgDayController days = New("BgDayController").AddComponent<BgDayController>();
            days.userInventory = inventory;
            New("Firebase").AddComponent<FirebaseCustomController>();
            New("EconomyManager").AddComponent<EconomyManager>().inventory = inventory;
            days.achievementController = New("AchievementController").AddComponent<AchievementController>();
            days.eventController = New("BG_EventController").AddComponent<BG_EventController>();
            EnergySystem energy = New("EnergySystem").AddComponent<EnergySystem>();
            // The two energy components get the same values: a cap of 100 and a regeneration rate
            // of 300.
            energy.maxEnergyNew = 100;
            energy.regenerateRateNew = 300;
            BG_EnergySystem bgEnergy = New("BG_EnergySystem").AddComponent<BG_EnergySystem>();
            bgEnergy.maxEnergy = 100;
            bgEnergy.regenerateRate = 300f;

            // The connection check pings this machine, not the scene's default address.
            New("BgPingChecker").AddComponent<BgPingChecker>().pingAddress = "127.0.0.1";

            // The level controllers: HintManager starts before SingleLevelController, whose Start asks it.
            New("ReactionController").AddComponent<ReactionController>();
            New("InteractableObjectEvents").AddComponent<InteractableObjectEvents>();
            New("HintManager").AddComponent<HintManager>();
            HintHandController hintHand = New("HintHand").AddComponent<HintHandController>();
            // Each hint hand gets an Animator; HintHandController is given both the world hand and
            // the asset-bar hand under the canvas.
            hintHand.gameObject.AddComponent<Animator>();
            hintHand.assetBarHand = UI("AssetBarHand", canvas).transform;
            hintHand.assetBarHand.gameObject.AddComponent<Animator>();
            CameraMoveController cameraMove = New("CameraMoveController").AddComponent<CameraMoveController>();
            cameraMove.mainCam = camera;

            // The level root holds the Environment holder, and its InteractionController uses the
            // one orthographic camera for both of its camera roles.
            InteractionController interaction = New("Level").AddComponent<InteractionController>();
            interaction.interactionCamera = camera;
            interaction.staticCamera = camera;
            AddressablesHolder environment = New("Environment", interaction.transform).AddComponent<AddressablesHolder>();
            // The type name "Environment" is the label that matches the hub content registered in
            // Register.
            environment.type = AddressablesHolder.AddressableType.Environment;
            // Zoom works on the holder's object, the place where level content is created.
            New("ZoomZoneController").AddComponent<ZoomZoneController>().contentObj = environment.gameObject;

            AssetBar assetBar = UI("AssetBar", canvas).AddComponent<AssetBar>();
            assetBar.ContentObj = UI("AssetBarContent", assetBar.transform);
            assetBar.ContentObj.AddComponent<VerticalLayoutGroup>();
            assetBar.slotPrefab = UI("AssetSlot", assetBar.transform);
            // The slot is an inactive template kept under the bar.
            assetBar.slotPrefab.SetActive(false);
            assetBar.fadePanel = UI("FadePanel", canvas).AddComponent<ImageFade>();
            assetBar.fadePanel.gameObject.AddComponent<Image>();
            // Each fade takes 0.3 seconds of game time.
            assetBar.fadePanel.secondsToFade = 0.3f;

            // This controller starts with the hub; firstLevel is known only to LevelOrder.
            New("SingleLevelController").AddComponent<SingleLevelController>().level = hub;
            New("HOLevelOrder").AddComponent<HOLevelOrder>();

            LoadingPanel loading = UI("LoadingPanel", canvas).AddComponent<LoadingPanel>();
            loading.loadingAnimator = loading.gameObject.AddComponent<Animator>();
            // The panel object is both the animated loader and the object shown while loading.
            loading.loadingObject = loading.gameObject;
            loading.blackScreen = UI("BlackScreen", loading.transform);

            DialogInstance mainMenu = UI("MainMenu", canvas).AddComponent<DialogInstance>();
            mainMenu.dialogInstanceId = DialogIDs.MainMenu;
            UI("MainMenuPanel", mainMenu.transform).AddComponent<Animator>();

            // LevelOrder starts before LevelManager, as in the game: LevelManager.Start then finds the hub set.
            LevelOrder levelOrder = New("LevelOrder").AddComponent<LevelOrder>();
            // The hub is given three times below: as the main hub, as the first default level and
            // through loadHubFirst.
            levelOrder.gameObject.AddComponent<BgLevelChoseMainHub>().mainHubLevel = hub;
            levelOrder.defaultLevels.Add(hub);
            levelOrder.defaultLevels.Add(firstLevel);
            levelOrder.loadHubFirst = true;
            LevelManager levelManager = New("LevelManager").AddComponent<LevelManager>();
            // LevelManager creates the hub's Environment content under this holder, using the
            // labels described by AddressablesHolder.
            levelManager.holders.Add(environment);
            levelOrder.levelManager = levelManager;
        }

        static GameObject New(string name, Transform parent = null)
        {
            GameObject go = new GameObject(name);
            // With a null parent the object stays at the scene root; passing false keeps its local
            // position, rotation and scale as values in the new parent's space.
            go.transform.SetParent(parent, false);
            return go;
        }

        static GameObject UI(string name, Transform parent)
        {
            // Naming RectTransform in the constructor gives the object a RectTransform in place of
            // a plain Transform, which UI components under the canvas need for layout.
            GameObject go = new GameObject(name, typeof(RectTransform));
            go.transform.SetParent(parent, false);
            return go;
        }
    }
}
