// Boot, scene flow and content download.
using System.Collections.Generic;
using GameHost;
using SELDELOR.AddressableSystem;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.SceneManagement;
using UnityStandIn;
using Xunit;

/// <summary>
/// xUnit tests that build the title scene, the content downloader, the connection dialog and the
/// loading panel. Each test drives them through Host by running set amounts of seconds, stepping
/// frames or faking keys and network state, then asserts on scenes, transforms and PlayerPrefs.
/// </summary>
public class BootTests : GameTest
{
    /// <summary>
    /// xUnit makes a fresh instance of the class for each test, so this list starts empty every
    /// time; only the retry test fills it, from UIManager's closeDialog event.
    /// </summary>
    private readonly List<DialogIDs> closed = new List<DialogIDs>();

    /// <summary>Scene 0 as the program loads it, its splash done, with the title music among the Addressables.</summary>
    private void LoadTitleScene()
    {
        // The clip has 100000 samples at 10000 Hz on one channel, so it lasts 10 seconds. Its name
        // matches SoundItem.musicclip_bg_cq_gameplay_01, the sound the first test expects
        // SoundManager to be playing.
        Host.RegisterAddressable("music", AudioClip.Create("musicclip_bg_cq_gameplay_01", 100000, 1, 10000, false), "Music");
        Scenes.Register();
        SceneManager.LoadScene(0);
        // Half a second of running lets the loaded scene start before callers look its objects up
        // by name with GameObject.Find.
        Host.Run(0.5f);
    }

    /// <summary>
    /// Makes a UI object with a RectTransform so tests can read anchoredPosition. SetParent with
    /// worldPositionStays false keeps its local values, and a null parent leaves it at the scene
    /// root.
    /// </summary>
    private static GameObject UI(string name, Transform parent = null)
    {
        GameObject go = new GameObject(name, typeof(RectTransform));
        go.transform.SetParent(parent, false);
        return go;
    }

    [Fact]
    public void SplashDoneRevealsCardAndPlayButtonThenWaitsForTheLogoAndEscapeOpensQuit()
    {
        LoadTitleScene();
        GameObject mainButtons = GameObject.Find("MainButtons");
        BG_ProfilesScreenMainButtons buttons = mainButtons.GetComponent<BG_ProfilesScreenMainButtons>();
        // Scales are zeroed first so that a later scale of one or 1.1 can only come from the
        // reveal; the quit button is made fresh under MainButtons for the same reason.
        buttons.playButton.transform.localScale = Vector3.zero;
        buttons.quitButton = UI("QuitButton", mainButtons.transform);
        buttons.quitButton.transform.localScale = Vector3.zero;
        // Background starts with no BG_ProfilesScreenLogo, which is what holds the first reveal
        // short of the quit button.
        GameObject background = UI("Background");
        BG_ProfilesScreenQuit quit = Make<BG_ProfilesScreenQuit>("QuitWindow");
        quit.quitScreen = UI("QuitScreen", quit.transform);
        quit.quitScreen.transform.localScale = Vector3.zero;
        BG_ProfilesMenuController menu = Make<BG_ProfilesMenuController>("ProfilesMenu");
        menu.selectedProfilesGO = GameObject.Find("CurrentProfile");
        menu.profilesMainButtonsGO = mainButtons;
        menu.bgGO = background;
        menu.quitWindow = quit;

        // One second after the splash ends, the music plays, the current profile card reaches x 18
        // and the play button is full size, while the quit button stays hidden.
        menu.SplashScreensDone();
        Host.Run(1f);
        Assert.True(SoundManager.instance.GetSoundFromID(SoundItem.musicclip_bg_cq_gameplay_01).isPlaying);
        Assert.Equal(18f, menu.selectedProfilesGO.GetComponent<RectTransform>().anchoredPosition.x);
        Assert.Equal(Vector3.one, buttons.playButton.transform.localScale);
        // The background has no logo component yet: the reveal waits instead of failing.
        Assert.Equal(Vector3.zero, buttons.quitButton.transform.localScale);

        // Once the logo component exists, the next second lets the waiting reveal finish: quit
        // grows to 1.1 and the logo's animated child moves to x -329.
        BG_ProfilesScreenLogo logo = background.AddComponent<BG_ProfilesScreenLogo>();
        logo.animatedComponent = UI("Ana", background.transform);
        Host.Run(1f);
        Assert.Equal(new Vector3(1.1f, 1.1f, 1f), buttons.quitButton.transform.localScale);
        Assert.Equal(-329f, logo.animatedComponent.GetComponent<RectTransform>().anchoredPosition.x);

        // The key is held for exactly one Step, so the quit window opens from a single press; half
        // a second later its screen is at full scale.
        Host.KeyDown(KeyCode.Escape);
        Host.Step();
        Host.KeyUp(KeyCode.Escape);
        Host.Run(0.5f);
        Assert.Equal(Vector3.one, quit.quitScreen.transform.localScale);
    }

    [Fact]
    public void PlayWithNoProfileSelectedShowsThePromptAndStaysInTheTitleScene()
    {
        LoadTitleScene();
        // As after the last profile was deleted.
        BG_ProfilesController.Instance.profileSelected = false;

        // At 0.45 seconds after the click the prompt is still at zero scale, and by 1.45 seconds
        // it is full size. The active scene stays the profile scene throughout.
        Scenes.Click(GameObject.Find("PlayButton"));
        Host.Run(0.45f);
        Assert.Equal(Vector3.zero, GameObject.Find("NoProfileSelected").transform.localScale);
        Host.Run(1f);
        Assert.Equal(Vector3.one, GameObject.Find("NoProfileSelected").transform.localScale);
        Assert.Equal(Scenes.ProfileScene, SceneManager.GetActiveScene().name);
    }

    /// <summary>A downloader whose chunks hold one asset each: chunk 1 an unset reference, chunk 2 a real one.</summary>
    private AddressablesDownloader BuildDownloader()
    {
        // Scene 1 is registered as Scenes.MainScene with a factory that builds MainSceneRoot,
        // which the download test later finds to show the scene really loaded.
        Host.RegisterScene(1, Scenes.MainScene, () => new GameObject("MainSceneRoot"));
        Host.BeginScene();
        Make<BG_SceneManager>("BG_SceneManager");
        AddressablesDownloader downloader = Make<AddressablesDownloader>("AddressablesDownloader");
        AddressablesDownloader.AddressableBundleToDownload[] chunks = new AddressablesDownloader.AddressableBundleToDownload[2];
        for (int i = 0; i < 2; i++)
        {
            // The chunk is held as object so both Set calls write to one instance before the cast
            // puts it into the array. Were the type a value type, fields set on separate copies
            // would be lost.
            object chunk = new AddressablesDownloader.AddressableBundleToDownload();
            // Chunk IDs run 1 and 2, matching the numbers the test passes to LoadServerData.
            Set(chunk, "chunkID", i + 1);
            // Chunk 2 gets a fresh GUID written as 32 hex digits without hyphens.
            AssetReference asset = new AssetReference(i == 0 ? "" : System.Guid.NewGuid().ToString("N"));
            Set(chunk, "packages", new List<AddressablesDownloader.AddressablePackage> { new AddressablesDownloader.AddressablePackage { levelPrefab = asset } });
            chunks[i] = (AddressablesDownloader.AddressableBundleToDownload)chunk;
        }
        Set(downloader, "levelPackagesToDownload", chunks);
        Host.EndScene();
        // One Step after EndScene lets the new objects run their first frame before the test calls
        // into the downloader.
        Host.Step();
        return downloader;
    }

    [Fact]
    public void LoadingAChunkDownloadsItSavesTheProgressAndEntersTheGameButAChunkWithNoValidAssetStops()
    {
        AddressablesDownloader downloader = BuildDownloader();

        // Chunk 1 records lastChunkStarted but sets neither lastChunkDownloaded nor
        // downloadComplete, so loading stops after the start is saved.
        downloader.LoadServerData(1);
        Host.Run(0.5f);
        Assert.Equal(1, PlayerPrefs.GetInt("lastChunkStarted"));
        Assert.False(PlayerPrefs.HasKey("lastChunkDownloaded"));
        Assert.False(downloader.downloadComplete);

        // Chunk 2 saves itself as downloaded, sets finishDownload and loads the registered main
        // scene, whose root object is then found.
        downloader.LoadServerData(2);
        Host.Run(0.5f);
        Assert.Equal(2, PlayerPrefs.GetInt("lastChunkDownloaded"));
        Assert.True(PlayerPrefsX.GetBool("finishDownload"));
        Assert.Equal(Scenes.MainScene, SceneManager.GetActiveScene().name);
        Assert.NotNull(GameObject.Find("MainSceneRoot"));
    }

    [Fact]
    public void RetryClosesTheNoInternetDialogAndResumesTheDownloadOnlyOnceTheNetworkAndPingAnswer()
    {
        // The network starts unreachable, so the dialog opens in its game-start form: quit shown,
        // back hidden and the blocker at alpha 0.8.
        Host.InternetReachability = NetworkReachability.NotReachable;
        Host.BeginScene();
        UIManager ui = Make<UIManager>("UIManager");
        // UIManager is disabled, so Unity runs no Update on it, yet the dialog flow still changes
        // its flags and raises its events.
        ui.enabled = false;
        ui.gameplayBlocker = new GameObject("GameplayBlocker");
        ui.noInternetGameStart = true;
        // Pings go to the loopback address, so no outside host is involved in the check.
        Make<BgPingChecker>("BgPingChecker").pingAddress = "127.0.0.1";
        // With chunk 3 already downloaded, resuming starts chunk 4, which the last assert reads
        // from lastChunkStarted.
        Make<AddressablesDownloader>("AddressablesDownloader").lastChunkDownloaded = 3;
        BgConnectionErrorDialog dialog = Make<BgConnectionErrorDialog>("NoInternetDialog");
        dialog.back = new GameObject("Back");
        dialog.quit = new GameObject("Quit");
        dialog.blocker = UI("Blocker").AddComponent<UnityEngine.UI.Image>();
        Host.EndScene();
        ui.closeDialog.AddListener(closed.Add);
        Assert.True(dialog.quit.activeSelf);
        Assert.False(dialog.back.activeSelf);
        Assert.Equal(0.8f, dialog.blocker.color.a);

        Host.Run(1.5f);
        // A retry while still unreachable closes nothing and leaves both the game-start flag and
        // the gameplay blocker on.
        dialog.RetryButtonAction();
        Host.Run(0.5f);
        Assert.Empty(closed);
        Assert.True(ui.noInternetGameStart);
        Assert.True(ui.gameplayBlocker.activeSelf);

        Host.InternetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        // Once the network reports a LAN, a retry closes the dialog exactly once, clears the flag
        // and blocker, and resumes the download.
        dialog.RetryButtonAction();
        Host.Run(0.5f);
        Assert.Equal(new[] { DialogIDs.NoInternetDialog }, closed);
        Assert.False(ui.noInternetGameStart);
        Assert.False(ui.gameplayBlocker.activeSelf);
        Assert.Equal(4, PlayerPrefs.GetInt("lastChunkStarted"));
    }

    [Fact]
    public void ALongLoadShowsTheSlowInternetNoticeAndHidingItOnTheHubClearsTheBlackScreenButOpensNoMenuOverTheDailyReward()
    {
        // One SingleLevel serves as both LevelManager's current level and the main hub, so the
        // loading panel finds the game on the hub.
        SingleLevel hub = ScriptableObject.CreateInstance<SingleLevel>();
        Host.BeginScene();
        UIManager ui = Make<UIManager>("UIManager");
        ui.enabled = false;
        Make<HOLevelOrder>("HOLevelOrder");
        Make<LevelManager>("LevelManager").singleLevel = hub;
        Make<BgLevelChoseMainHub>("BgLevelChoseMainHub").mainHubLevel = hub;
        LoadingPanel loading = Make<LoadingPanel>("LoadingPanel");
        loading.loadingAnimator = loading.gameObject.AddComponent<Animator>();
        loading.blackScreen = new GameObject("BlackScreen");
        loading.blackScreen.SetActive(false);
        loading.splashScreenBlocker = new GameObject("SplashBlocker");
        loading.slowInternet = new GameObject("SlowInternet");
        Host.EndScene();
        List<DialogIDs> shown = new List<DialogIDs>();
        ui.showDialog.AddListener(shown.Add);
        Host.Step();

        loading.ShowLoading();
        // The notice is still hidden at 0.6 + 6.3 = 6.9 seconds after ShowLoading and shown by 7.1
        // seconds, so its delay lies between the two.
        Host.Run(0.6f);
        Assert.True(loading.blackScreen.activeSelf);
        Assert.True(loading.loadingAnimator.GetBool("ShowLoading"));
        Host.Run(6.3f);
        Assert.False(loading.slowInternet.activeSelf);
        Host.Run(0.2f);
        Assert.True(loading.slowInternet.activeSelf);

        // With the daily reward as the last opened dialog, hiding the loading on the hub turns off
        // the black screen and splash blocker but raises no showDialog event.
        ui.lastOpenedDialog = DialogIDs.DailyRewardDialog;
        loading.HideLoading();
        Host.Run(0.3f);
        Assert.False(loading.loadingAnimator.GetBool("ShowLoading"));
        Assert.False(loading.blackScreen.activeSelf);
        Assert.False(loading.splashScreenBlocker.activeSelf);
        Assert.Empty(shown);
        // A fresh ShowLoading hides, at once, the notice left on from the previous load.
        loading.ShowLoading();
        Assert.False(loading.slowInternet.activeSelf);
    }

    [Fact]
    public void ReturnHomeFromTheGameLocksTheLevelsAndReloadsTheTitleSceneSkippingTheSplash()
    {
        LoadTitleScene();
        // Five seconds after Play, level 1 of the default order is Active.
        Scenes.Click(GameObject.Find("PlayButton"));
        Host.Run(5f);
        Assert.Equal(SingleLevel.LevelState.Active, LevelOrder.instance.defaultLevels[1].levelState);

        // ReturnHome reloads the title scene within half a second, flags the splash to be skipped
        // and sets level 1 back to Locked.
        Make<DemoScreenHelper>("DemoDialog").ReturnHome();
        Host.Run(0.5f);
        Assert.Equal(Scenes.ProfileScene, SceneManager.GetActiveScene().name);
        Assert.True(BG_ProfileData.Instance.skipSplashScreen);
        Assert.Equal(SingleLevel.LevelState.Locked, LevelOrder.instance.defaultLevels[1].levelState);
    }
}
