/*
 * Loads a level's prefabs from Addressables into a list of holder transforms, then sets up the
 * scene controllers and shows the gameplay banner ad. LoadLevel starts a coroutine that resets
 * interaction, shows the loading panel, logs analytics and loads sounds, then walks the holders
 * one at a time. Each holder asks Addressables for locations by a type label plus the level or
 * world label, and instantiates each new location under that holder. The fields holdersLoaded,
 * allLoaded and instantiatedObjectsNames are shared by each pass, and any failed location lookup
 * tears everything down and runs another pass. Once every holder is counted, LoadingFinished
 * passes the level to the controllers in a fixed order, raises onLevelLoad and onLoadFinish, and
 * hides the loading panel.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using SELDELOR.AddressableSystem;
using TorbeNex.AdsSystem;
using TorbeNex.AdsSystem.Core;
using TorbeNex.AdsSystem.Editable;
using GoogleMobileAds.Api;
using Interfaces;
using Interfaces.Interactable;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.Events;
using UnityEngine.ResourceManagement.AsyncOperations;
using UnityEngine.ResourceManagement.ResourceLocations;
using UnityEngine.UI;
using Location = TorbeNex.AdsSystem.Editable.Location;
using Object = UnityEngine.Object;

public class LevelManager : MonoBehaviour
{
    /// <summary>
    /// Filled by InitAndWaitUntilLoaded, which then passes it to the instantiation helper together
    /// with Assets.
    /// </summary>
    public IList<IResourceLocation> AssetLocations { get; } = new List<IResourceLocation>();

    [field: SerializeField]
    private List<GameObject> Assets { get; } = new List<GameObject>();

    /// <summary>
    /// Assigned in Awake, so the last LevelManager to wake is the one that other code reaches.
    /// </summary>
    public static LevelManager instance;

    public Text levelInfoText;
    public SingleLevel singleLevel;

    public delegate void AdButtonShow(bool show);
    public delegate void AdPosition(int width, int height);
    public delegate void ReferenceResolutionSetter(Vector2 resolution);

    /// <summary>
    /// OnAdButtonShow and OnSetAdPosition are raised at the end of BannerDelay, in that order.
    /// </summary>
    public static event AdButtonShow OnAdButtonShow;
    public static event AdPosition OnSetAdPosition;
    public static event ReferenceResolutionSetter OnReferenceResolutionSet;

    /// <summary>
    /// Set by LoadLevel. In this file it is cleared only when the coroutine loader finishes a pass
    /// with every holder counted.
    /// </summary>
    public static bool IsLoading { get; private set; }

    /// <summary>
    /// False until the first LoadingFinished run. That run skips interactable collection and,
    /// through startLoading, the finishing block.
    /// </summary>
    bool bgUpdateInteractables = false;
    bool bgUpdateUpgradable = false;

    public UnityAction onLevelLoad;
    public UnityAction onLoadFinish;

    private bool allreadyLoaded = false;

    public delegate void StartHelpTimer();
    public static event StartHelpTimer OnStartHelpTimer;

    public List<AddressablesHolder> holders;

    /// <summary>
    /// SortWaitToCreate and SortWaitToCreateCo each add one per holder, and a pass is complete only
    /// when this equals holders.Count.
    /// </summary>
    private int holdersLoaded = 0;

    public bool loadingDone = false;

    /// <summary>
    /// Holds the location strings already instantiated in the current pass, so a location matched
    /// by more than one holder is created once. It is reset in Start, in DestroyCurrent and before
    /// a retry.
    /// </summary>
    private List<string> instantiatedObjectsNames = new List<string>();

    private GameObject parent;

    private void Awake()
    {
        instance = this;
    }

    /// <summary>
    /// When a level is already assigned, the finishing setup runs at once, without loading any
    /// Addressables.
    /// </summary>
    void Start()
    {
        if (singleLevel)
        {
            StartCoroutine(LoadingFinished(0));
        }
        instantiatedObjectsNames = new List<string>();
    }

    void OnEnable()
    {
        onLevelLoad += OnLeveLoadedAction;
    }

    void OnDisable()
    {
        onLevelLoad -= OnLeveLoadedAction;
    }

    /// <summary>
    /// startLoading turns false on the first LoadingFinished run and back to true at its end, so
    /// only later runs hide the loading panel and log start events. allLoaded is cleared by any
    /// failed location lookup in a pass.
    /// </summary>
    bool startLoading = true;
    bool allLoaded = true;

    /// <summary>
    /// Resets interaction state and shows the loading panel before any asset work begins.
    /// </summary>
    IEnumerator LoadLevelCoroutine()
    {
        Debug.Log("Calling load level method");

        if (BgInteractableCollection.instance != null)
        {
            BgInteractableCollection.instance.levelLoaded = false;
        }

        if (BgInteractableController.instance != null)
        {
            BgInteractableController.instance.DeactivateToolsDialog();
        }

        InteractionController.instance.Setup();
        
        LoadingPanel.instance.ShowLoading();

        if (singleLevel != BgLevelChoseMainHub.instance.mainHubLevel)
        {
            // The level number is every '_'-separated part after the first: "Room_03_07" gives
            // "_03_07" and the event name "loading_scr_lv_03_07".
            string parsedLevelNumber = "";
            string[] splittedLevel = singleLevel.levelName.Split('_');

            for (int o = 1; o < splittedLevel.Length; o++) {
                parsedLevelNumber += "_" + splittedLevel[o];
            }
            if (LevelOrder.instance.finalLevels.IndexOf(LevelManager.instance.singleLevel) <= 14) {
                FirebaseAnalyticsEvents.LogDependentEvent("loading_scr_lv" + parsedLevelNumber, FirebaseAnalyticsEvents.LogType.FtuOnly, FirebaseAnalyticsEvents.Suffix._imp, true);
            }
        }
        else
        {
            if (!allreadyLoaded)
            {
                allreadyLoaded = true;
            }
        }

        if (Application.isPlaying)
        {
             SoundManager.instance.LoadSoundsForLevel(singleLevel.levelName);
             SoundManager.instance.LoadMusicForWorld(singleLevel.levelName);
        }

        // This is started, not yielded, so LoadLevelCoroutine ends after one frame while loading
        // carries on.
        StartCoroutine(LoadPrefabsFromAddressablesCoroutine(singleLevel.levelName, singleLevel.levelWorld));
        yield return null;
    }

    public void LoadLevel()
    {
        IsLoading = true;
        StartCoroutine(LoadLevelCoroutine());
    }

    IEnumerator LoadPrefabsFromAddressablesCoroutine(string levelName, SingleLevel.Worlds singleLevelLevelWorld)
    {
        yield return new WaitForEndOfFrame();
        yield return StartCoroutine(LoadPrefabsFromAddressablesCo(levelName, singleLevelLevelWorld));
        // Runs after the first pass returns. If that pass started a retry, the retry is still
        // running at this point.
        LevelOrder.instance.GetCurrentLevelIndex(singleLevel);
    }

    /// <summary>
    /// Task-based twin of LoadPrefabsFromAddressablesCo with the same label rules. Holders are
    /// awaited in order, and an exception from SortWaitToCreate stops the remaining holders and
    /// reaches the caller.
    /// </summary>
    public async Task LoadPrefabsFromAddressables(string levelName, SingleLevel.Worlds singleLevelLevelWorld)
    {
        Debug.Log("Load Prefabs from addressables");

        holdersLoaded = 0;
        foreach (var holder in holders)
        {
            var labels = new List<string>();
            labels.Add(holder.type.ToString());
            Debug.Log("label to load: " + holder.type.ToString());

            if (holder.type != AddressablesHolder.AddressableType.Environment)
            {
                if (!labels.Contains(levelName))
                {
                    Debug.Log("Adding " + levelName + " to be instantiated");
                    labels.Add(levelName);
                }
            }
            else
            {
                if (!labels.Contains(singleLevelLevelWorld.ToString()))
                {
                    Debug.Log("Adding " + singleLevelLevelWorld.ToString() + " to be instantiated");
                    labels.Add(singleLevelLevelWorld.ToString());
                }
            }

            await SortWaitToCreate(labels, holder.transform);
        }

        Debug.Log("Instantiated objects");

        if (holdersLoaded == holders.Count)
        {
            loadingDone = true;
            StartCoroutine(LoadingBarProgress());
            StartCoroutine(LoadingFinished(1.5f));
        }
    }

    public IEnumerator LoadPrefabsFromAddressablesCo(string levelName, SingleLevel.Worlds singleLevelLevelWorld)
    {
        Debug.Log("Load Prefabs from addressables");
        // Both flags are reset on every pass so that a retry starts from a clean count.
        allLoaded = true;
        holdersLoaded = 0;
        foreach (var holder in holders)
        {
            // Labels are the type name plus the level name, or the world name for Environment
            // holders. The Contains checks only skip the add when that name equals the type label.
            var labels = new List<string>();
            labels.Add(holder.type.ToString());
            Debug.Log("label to load: " + holder.type.ToString());

            if (holder.type != AddressablesHolder.AddressableType.Environment)
            {
                if (!labels.Contains(levelName))
                {
                    Debug.Log("Adding " + levelName + " to be instantiated");
                    labels.Add(levelName);
                }
            }
            else
            {
                if (!labels.Contains(singleLevelLevelWorld.ToString()))
                {
                    Debug.Log("Adding " + singleLevelLevelWorld.ToString() + " to be instantiated");
                    labels.Add(singleLevelLevelWorld.ToString());
                }
            }

            // Each holder waits until all of its objects exist before the next holder starts.
            yield return StartCoroutine(SortWaitToCreateCo(labels, holder.transform));
        }

        Debug.Log("Instantiated objects");
        Debug.Log("Holders loaded at: " + holdersLoaded + " out of " + holders.Count);

        
        // A failed lookup restarts loading from scratch. This repeats until a pass in which every
        // lookup succeeds.
        if (!allLoaded)
        {
            Debug.Log("Failed to load everything");
            StartCoroutine(RepeatLoadPrefabsFromAddressables(levelName, singleLevelLevelWorld));
        }
        else
        {
            if (holdersLoaded == holders.Count) {
                IsLoading = false;
                loadingDone = true;
                // The two coroutines run in parallel from this frame: the ending animation plays
                // at 1.0 s and the finishing setup runs at 1.5 s.
                StartCoroutine(LoadingBarProgress());
                StartCoroutine(LoadingFinished(1.5f));
            }
        }
    }

    IEnumerator RepeatLoadPrefabsFromAddressables(string levelName, SingleLevel.Worlds singleLevelLevelWorld)
    {
        instantiatedObjectsNames = new List<string>();
        foreach (var holder in holders)
        {
            // i captures the child count once. DestroyImmediate removes child 0 at once and shifts
            // the rest down, so destroying index 0 that many times empties the holder.
            for (int i = holder.transform.childCount, j = 0; j < i; j++)
            {
                DestroyImmediate(holder.transform.GetChild(0).gameObject);
            }
        }
        yield return null;

        StartCoroutine(LoadPrefabsFromAddressablesCo(levelName, singleLevelLevelWorld));
    }

    IEnumerator LoadingBarProgress()
    {
        yield return new WaitForSeconds(0.5f);
        LoadingPanel.instance.PlayLoopLoad(0);
        yield return new WaitForSeconds(0.5f);
        LoadingPanel.instance.PlayEndingLoad(0);
    }
    
    private async Task SortWaitToCreate(List<string> labels, Transform holder)
    {
        Debug.Log("ST_SortWaitToCreate");
        try
        {
            // With MergeMode.Union, every location that carries any one of the labels is returned.
            var locations = await Addressables.LoadResourceLocationsAsync(labels, Addressables.MergeMode.Union).Task;
            Debug.Log("ST_SortWaitToCreate -> LoadResourceLocationsAsync");

            foreach (var location in locations)
            {
                if (!instantiatedObjectsNames.Contains(location.ToString()))
                {
                    instantiatedObjectsNames.Add(location.ToString());
                    var instantiatedObject = await Addressables.InstantiateAsync(location, holder).Task;
                    Debug.Log("Instantiated Object: " + instantiatedObject.name);
                }
            }
            holdersLoaded++;
        }
        catch (Exception e)
        {
            Debug.Log($"ST_SortWaitToCreate -> Something went wrong {e}");
            // Rethrows after logging, so holdersLoaded is not incremented for this holder.
            throw;
        }
    }

    private IEnumerator SortWaitToCreateCo(List<string> labels, Transform holder)
    {
        Debug.Log("ST_SortWaitToCreate");
        // Only GameObject locations are returned, since each one is instantiated as a prefab.
        var locationsRequest = Addressables.LoadResourceLocationsAsync(labels,
            Addressables.MergeMode.Union, typeof(GameObject));

        yield return locationsRequest;

        // On failure the loop below is skipped and this holder is still counted. The retry is
        // decided by allLoaded.
        if (locationsRequest.Status != AsyncOperationStatus.Succeeded)
        {
            Debug.Log("loading.. locations failed");
            allLoaded = false;
            Addressables.Release(locationsRequest);
            holdersLoaded++;
            yield break;
        }

        Debug.Log("ST_SortWaitToCreate -> LoadResourceLocationsAsync");

        foreach (var location in locationsRequest.Result)
        {
            // The name is recorded before instantiation starts, so later holders whose labels
            // match the same location skip it.
            if (!instantiatedObjectsNames.Contains(location.ToString()))
            {
                instantiatedObjectsNames.Add(location.ToString());
                // Parents the instance under the holder in local space. trackHandle is true, which
                // lets DestroyCurrent free the instance with ReleaseInstance.
                var go = Addressables.InstantiateAsync(location, holder, false, true);

                yield return new WaitUntil(() => go.IsDone);

                Debug.Log("Instantiated Object: " + go.Result.name);
            }
        }

        // Releases only the locations handle. The instantiated objects stay alive.
        Addressables.Release(locationsRequest);
        holdersLoaded++;
    }

    /// <summary>
    /// Hands the level to the scene controllers in a fixed order: reactions and zoom zones first,
    /// then SingleLevelController gets the level, then hints and interactable collections are set
    /// up, tasks are reset, and the "Level Loaded" reaction fires.
    /// </summary>
    IEnumerator LoadingFinished(float delay)
    {
        yield return new WaitForSeconds(delay);

        ReactionController.instance.FindInInteractables();
        ZoomZoneController.instance.Setup();

        if (levelInfoText != null)
        {
            levelInfoText.text = "LVL " + singleLevel.levelName;
        }

        SingleLevelController.instance.level = singleLevel;
        SingleLevelController.staticLevel = singleLevel;
        HintManager.instance.Setup();
        HintHandController.instance.Setup();
        SingleLevelController.instance.Setup();
        InteractionController.instance.SetupInteractableCollections();

        ResetLevelTasks();
        ReactionController.instance.InvokeReaction("Level Loaded", ReactionObject.CompletionType.Normal);
        AssetBar.instance.Setup();
        CameraMoveController.instance.Setup();

        if (bgUpdateInteractables)
        {
            if (BgInteractableCollection.instance != null)
            {
                BgInteractableCollection.instance.levelLoaded = true;
                Debug.Log("Start collecting interactables");
                BgInteractableCollection.instance.CollectInteractableObjects(0.3f);
            }
        }
        else
        {
            startLoading = false;
        }


        // The main hub lets the screen sleep and shows the character. Any other level keeps the
        // screen awake, schedules the banner, switches the UI to gameplay and clears the
        // upgradables list.
        if (singleLevel == BgLevelChoseMainHub.instance.mainHubLevel)
        {
            Screen.sleepTimeout = SleepTimeout.SystemSetting;
            if (UIManager.instance != null)
            {
                UIManager.instance.CharacterVisibility(true);
            }
        }
        else
        {
            Screen.sleepTimeout = SleepTimeout.NeverSleep;
            StartCoroutine(BannerDelay());
            UIManager.instance.UIState = State.GAMEPLAY;
            UIManager.instance.CharacterVisibility(false);

            if (BgUpgradesCollection.instance)
            {
                BgUpgradesCollection.instance.upgreadables.Clear();
            }
        }

        // From this point, later runs take the full finishing path.
        bgUpdateInteractables = true;

        if (BG_GameplayTimer.instance)
        {
            BG_GameplayTimer.instance.startTimer = false;
        }

        onLevelLoad?.Invoke();


        // Hidden-object levels reload their items. The block below waits for hoItemsLoaded before
        // it hides the loading panel.
        if (HOLevelOrder.instance.GetLevelHoType() != HO_Type.NONE)
        {
            HOItemsController.instance.hoItemsLoaded = false;
            HOItemsController.instance.HOSetup();
        }

        if (HOLevelOrder.instance.IsMgLevel())
        {
            Debug.Log("is a mg level");
            UIManager.instance.showDialog?.Invoke(DialogIDs.MinigameHelpDialog);
        }

        if (startLoading)
        {
            if (HOLevelOrder.instance.GetLevelHoType() != HO_Type.NONE)
            {
                yield return new WaitUntil(() => HOItemsController.instance.hoItemsLoaded);
            }

            if (GameplayScreen.instance != null)
            {
                // The help and skip timers restart for every level whose asset name lacks this
                // substring.
                if (!instance.singleLevel.name.Contains("Room_00_00"))
                {
                    if (GameplayScreen.instance.helpButton.GetComponent<BG_PCHelpSystem>() != null)
                    {
                        GameplayScreen.instance.helpButton.GetComponent<BG_PCHelpSystem>().ResetTimer();
                    }
                    if (GameplayScreen.instance.skipLevelButton.GetComponent<BG_PCHelpSystem>() != null)
                    {
                        GameplayScreen.instance.skipLevelButton.GetComponent<BG_PCHelpSystem>().ResetTimer();
                    }
                }
            }



            onLoadFinish?.Invoke();

            LoadingPanel.instance.HideLoading();

            // Start events are logged only for levels in finalLevels past index 0. The FtuOnly
            // variant is logged only up to index 14, and the level number is parsed as in
            // LoadLevelCoroutine.
            if (LevelOrder.instance.finalLevels.IndexOf(LevelManager.instance.singleLevel) != -1 && LevelOrder.instance.finalLevels.IndexOf(LevelManager.instance.singleLevel) != 0) {
                string parsedLevelNumber = "";
                string[] splittedLevel = singleLevel.levelName.Split('_');

                for (int o = 1; o < splittedLevel.Length; o++) {
                    parsedLevelNumber += "_" + splittedLevel[o];
                }
                if (LevelOrder.instance.finalLevels.IndexOf(LevelManager.instance.singleLevel) <= 14) {
                    FirebaseAnalyticsEvents.LogDependentEvent("lv" + parsedLevelNumber + "_start", FirebaseAnalyticsEvents.LogType.FtuOnly, FirebaseAnalyticsEvents.Suffix._imp, false);
                }

                string postLevelNumber = (LevelOrder.instance.GetCurrentLevelIndex() - 1).ToString();
                string Params = "{\"level_number\":\"" + postLevelNumber + "\"}";

                FirebaseAnalyticsEvents.LogDependentEvent("lv" +parsedLevelNumber +"_start", FirebaseAnalyticsEvents.LogType.RegularOnly, FirebaseAnalyticsEvents.Suffix.none, false);
                HintManager.instance.usedHintsInLevel = 0;

                if (HOLevelOrder.instance.GetLevelHoType() != HO_Type.NONE) {
                    BgMisclickController.instance.ResetMisclickCount();
                }
            }
        }
        else
        {
            // Re-arms startLoading after the first run.
            startLoading = true;
        }
        
        // Raised on every run, including the first.
        OnStartHelpTimer?.Invoke();
        yield break;
    }

    /// <summary>
    /// Waits for both downloader flags and then one more second before it shows the banner and
    /// tells listeners where the banner sits.
    /// </summary>
    IEnumerator BannerDelay()
    {
        yield return new WaitUntil(() => AddressablesDownloader.Instance.charsDownload);
        yield return new WaitUntil(()=> AddressablesDownloader.Instance.downloadComplete);
        yield return new WaitForSeconds(1.0f);
        
        BG_AdMob_Manager.instance.ADS_ShowAd(Location.Gameplay, BG_AdMob_AdUnitId.AdType.Banner);
        var adWidth = (int) BG_AdMob_Manager.instance.ADS_BannerSize(Location.Gameplay).x;
        var adHeight = (int) BG_AdMob_Manager.instance.ADS_BannerSize(Location.Gameplay).y;
        float deviceWidth = Screen.width / MobileAds.Utils.GetDeviceScale();
        Debug.Log("Device width no scale: " + Screen.width);
        Debug.Log("Device width with scale: " + deviceWidth);

        // The cast is applied before the multiply: a device width of 411.4 gives (int)4.114 = 4,
        // and then 140.
        int addaptedHeight = (int) (deviceWidth / 100) * 35;
        Debug.Log("Ad width adjusted to 35%: " + addaptedHeight);
        
        Debug.Log("Ad width: " + adWidth);
        // Screen.width / 2 is integer division. With a width of 1080, an ad width of 320 and a
        // scale of 2.625, this gives (540 + 320) / 2.625 ≈ 327.6, which is passed on as 327.
        float halfWidthPlusAdWidth = ((Screen.width / 2) + adWidth);
        float ratio = halfWidthPlusAdWidth / MobileAds.Utils.GetDeviceScale();

        OnAdButtonShow?.Invoke(true);
        OnSetAdPosition?.Invoke((int)ratio, adHeight);
    }

    /// <summary>
    /// Picks 32, 50 or 90, scaled by dpi/160 rounded. At 320 dpi the scale is 2, so a 1280-pixel
    /// screen (over 800, at most 1440) returns 100. Below 80 dpi the scale rounds to 0, and so does
    /// the result.
    /// </summary>
    private int CalculateBannerHeight()
    {
        if (Screen.height <= 400 * Mathf.RoundToInt(Screen.dpi / 160))
            return 32 * Mathf.RoundToInt(Screen.dpi / 160);
        else if (Screen.height <= 720 * Mathf.RoundToInt(Screen.dpi / 160))
            return 50 * Mathf.RoundToInt(Screen.dpi / 160);
        else
            return 90 * Mathf.RoundToInt(Screen.dpi / 160);
    }

    /// <summary>
    /// A height under 90 is multiplied by 6.4 and any other height by 8.08, so a height of 100
    /// gives 808. Those two branches replace the starting value of 320.
    /// </summary>
    private int CalculateBannerWidth()
    {
        int widthConvert = 320;
        if (CalculateBannerHeight() < 90)
        {
            widthConvert = Mathf.RoundToInt(CalculateBannerHeight() * 6.4f);
        }
        else if (CalculateBannerHeight() >= 90)
        {
            widthConvert = Mathf.RoundToInt(CalculateBannerHeight() * 8.08f);
        }
        return widthConvert;
    }

    public Coroutine bannerAgainCoroutine;

    /// <summary>
    /// Only StopBannerAgain clears the handle. After one run, further calls return at once until
    /// the coroutine is stopped.
    /// </summary>
    public void ShowBannerAgain()
    {
        if (bannerAgainCoroutine != null)
        {
            return;
        }

        bannerAgainCoroutine = StartCoroutine(ShowBannerAgainCoroutine());
    }

    public void StopBannerAgain()
    {
        if (bannerAgainCoroutine != null)
        {
            StopCoroutine(bannerAgainCoroutine);
            bannerAgainCoroutine = null;
        }
    }
    /// <summary>
    /// Shows the banner again after 30 seconds, going through the full BannerDelay wait.
    /// </summary>
    IEnumerator ShowBannerAgainCoroutine()
    {
        yield return new WaitForSeconds(30);
        Debug.Log("baner: ShowBannerAgainCoroutine->BannerDelay");
        StartCoroutine(BannerDelay());
    }

    void OnLeveLoadedAction()
    {
        // execute on level loaded/changed
        if (LevelOrder.instance)
        {
        }
    }

    void ResetLevelTasks()
    {
        singleLevel.SetAllNotCompleted();
    }

    /// <summary>
    /// Loads "Levels/&lt;world&gt;/&lt;levelName&gt;" from Resources. The as-cast yields null when
    /// nothing is found there or the asset is not a SingleLevel.
    /// </summary>
    public SingleLevel GetLevelFromRecources(string world, string levelName)
    {
        SingleLevel level = Resources.Load("Levels/" + world + "/" + levelName) as SingleLevel;
        return level;
    }

    /// <summary>
    /// Destroy is deferred to the end of the frame, so the indices stay valid while the loop walks
    /// the children.
    /// </summary>
    public void DestroyCurrent()
    {
        foreach (var holder in holders)
        {
            for (int i = 0; i < holder.transform.childCount; i++)
            {
                Addressables.ReleaseInstance(holder.transform.GetChild(i).gameObject);
                Destroy(holder.transform.GetChild(i).gameObject);
            }
        }

        instantiatedObjectsNames = new List<string>();
    }

    /// <summary>
    /// Fills AssetLocations for the label, logs each primary key, waits 0.1 s, and then hands the
    /// locations and Assets to the instantiation helper.
    /// </summary>
    public async Task InitAndWaitUntilLoaded(string label)
    {
        await AddressableLocationLoader.GetAll(label, AssetLocations);

        foreach (var location in AssetLocations)
        {
            Debug.Log(location.PrimaryKey);
        }

        await Task.Delay(TimeSpan.FromSeconds(.1d));
        
        await CreateAddressablesLoader.ByLoadedAddress(AssetLocations, Assets);
    }
}
