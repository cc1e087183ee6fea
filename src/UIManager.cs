/*
 * Keeps one persistent UI coordinator that turns dialog requests into shown dialogs through a
 * queue. DialogShown puts each request from showDialog into uiElementsQueue. CheckQueue then picks
 * an entry that its DialogCondition and the open dialogs allow, and ShowDialogActualCoroutine
 * fires showDialogActual and records it in currentlyOpenDialogs. DialogClosed fires
 * closeDialogActual for dialogs that were open, removes them and runs CheckQueue again, so waiting
 * dialogs surface one per pass. Open cutscene and tutorial dialogs clear uiQueueFree, which holds
 * other requests in the queue.
 */
using TorbeNex.AdsSystem.Core;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using Random = UnityEngine.Random;
using UnityEngine.Networking;

public class UIManager : MonoBehaviour
{
    /// <summary>
    /// Set by the first Awake; later copies destroy themselves, so this points at the surviving
    /// object.
    /// </summary>
    public static UIManager instance;
    
    /// <summary>
    /// Request events that callers invoke; the Actual events below are the ones fired when the
    /// queue really opens or closes a dialog.
    /// </summary>
    public UIManager.DialogEvent showDialog;
    public UIManager.DialogEvent closeDialog;
    public UIManager.DialogEvent showDialogActual;
    public UIManager.DialogEvent closeDialogActual;
    
    /// <summary>
    /// Pending dialogs in request order; AddToQueue keeps each ID at most once and never adds one
    /// that is already open.
    /// </summary>
    public List<DialogIDs> uiElementsQueue;
    /// <summary>
    /// Read through GetConditionForDialog; a dialog with no entry follows the default rule in
    /// CheckQueue.
    /// </summary>
    public List<DialogCondition> dialogConditions;
    
    /// <summary>
    /// False while a cutscene or tutorial dialog is shown; DialogShownCoroutine then queues every
    /// request except character dialogues.
    /// </summary>
    [HideInInspector] public bool uiQueueFree = true;
    public State UIState;

    public UnityAction onShowDialogAction;
    public UnityAction onCloseDialogAction;
    
    public DemoData demoData;
    public bool hasLevelsToPlay;
    bool destroyThis;
    public bool canPlayMusic = false;
    public GameObject introObject;

    public DialogIDs lastClosedDialog;
    public DialogIDs lastOpenedDialog;
    /// <summary>
    /// Dialog that CloseShop reopens for LastOpenedDialog; MainMenu until ShopIsOpening copies one
    /// in.
    /// </summary>
    DialogIDs tempLastDialog = DialogIDs.MainMenu;
    /// <summary>
    /// Dialogs shown through the queue and not yet closed; AddToOpenDialogs keeps each ID once.
    /// </summary>
    public List<DialogIDs> currentlyOpenDialogs;
    /// <summary>
    /// While true, ShowDialogActualCoroutine leaves every queued entry other than a cutscene in the
    /// queue; closing a cutscene clears it.
    /// </summary>
    public bool cutsceneBlocker;
    /// <summary>
    /// Held so CheckQueue can stop the previous main hub wait before starting another, keeping one
    /// such wait running.
    /// </summary>
    Coroutine mainHubCoroutine;
    Coroutine queueWaitingCoroutine;
    
    public RectTransform middlePanel;
    public RectTransform introPanel;
    public GameObject gameplayBlocker;
    
    GameObject characters;
    public GameObject blackNewDayScreen;
    public TextMeshProUGUI blackNewDayScreenText;
    public ButtonAction.ShopOpenedFrom shopOpenedFrom;

    [Space(20)]
    public Canvas uICanvas;

    public Sprite buttonPlus;
    public Sprite buttonBaseSprite;
    
    public bool noInternetGameStart = false;
    
    [Serializable]
    public class DialogEvent : UnityEvent<DialogIDs>
    {
    }

    void OnEnable()
    {
        // Delegate.Remove in OnDisable matches delegates by target and method, so the fresh
        // UnityAction there removes the one added here.
        onShowDialogAction = (UnityAction) Delegate.Combine(onShowDialogAction, new UnityAction(OnShowDialogActionCall));
        onCloseDialogAction = (UnityAction) Delegate.Combine(onCloseDialogAction, new UnityAction(OnCloseDialogActionCall));
        // On the kept instance Unity calls Awake before OnEnable, so these listeners attach to the
        // events Awake has just created.
        closeDialog.AddListener(DialogClosed);
        showDialog.AddListener(DialogShown);
        TorbeNex.AdsSystem.AdFormats.BG_AdMob_DefaultFormat.OnAdFailedToShow += OnAdFailed;
    }

    void OnDisable()
    {
        onShowDialogAction = (UnityAction) Delegate.Remove(onShowDialogAction, new UnityAction(OnShowDialogActionCall));
        onCloseDialogAction = (UnityAction) Delegate.Remove(onCloseDialogAction, new UnityAction(OnCloseDialogActionCall));
        closeDialog.RemoveListener(DialogClosed);
        showDialog.RemoveListener(DialogShown);
        TorbeNex.AdsSystem.AdFormats.BG_AdMob_DefaultFormat.OnAdFailedToShow -= OnAdFailed;
    }

    private void OnShowDialogActionCall()
    {
    }

    private void OnCloseDialogActionCall()
    {
    }

    private void Awake()
    {
        if (instance == null)
        {
            instance = this;
            destroyThis = false;
        }
        else
        {
            destroyThis = true;
        }
        // A second copy destroys itself, so instance keeps pointing at the first one.
        if (destroyThis == true)
        {
            Destroy(gameObject);
        }
        else
        {
            DontDestroyOnLoad(gameObject);
            
            // New events drop any listeners set in the Inspector for showDialog and closeDialog;
            // the Actual events keep theirs.
            showDialog = new DialogEvent();
            closeDialog = new DialogEvent();
            
            uiElementsQueue = new List<DialogIDs>();
        }
    }

    void Start()
    {
        // A null current day means no day is left to play, so the matching edition's completion
        // flag is set.
        if (BgDayController.instance.GetCurrentDay() == null)
        {
            Debug.Log("UI Manager demo finished");
            if (BgDayController.instance.isDemo == true)
            {
                Debug.Log("Is demo done");
                BgDayController.instance.isDemoDone = true;
            }
            else
            {
                if (BgDayController.instance.isCollectorsEdition == false)
                {
                    Debug.Log("Is standard edition done");
                    BgDayController.instance.isStandardEditionDone = true;
                }
            }
            
            // The collectors edition counts as done only when both profile keys read true.
            if(BgDayController.instance.isCollectorsEdition == true){
                if (PlayerPrefsX.GetBool(BG_ProfileData.Instance.profileName + "CELevelsFinished") && 
                    PlayerPrefsX.GetBool(BG_ProfileData.Instance.profileName + "BethStory_07"))
                {
                    Debug.Log("Is collectors edition done");
                    BgDayController.instance.isCEDone = true;
                }
                
            }
        }

        Debug.Log("Will check if intro should be played");
        // Keys carry the profile name as a prefix, so each profile gets its own first-start intro.
        if(!PlayerPrefs.HasKey(BG_ProfileData.Instance.profileName + "introShown"))
        {
            Debug.Log("First time player");
            
            // On this path canPlayMusic stays false until CloseIntro runs.
            introObject.SetActive(true);
            PlayerPrefs.SetString(BG_ProfileData.Instance.profileName + "introShown", "introShown");
            
            AchievementController.Instance.ResetAchievements();
        }
        else
        {
            canPlayMusic = true;
        }
    }

    /// <summary>
    /// A failed ad show requests the no-ad dialog through the normal queue.
    /// </summary>
    void OnAdFailed(BG_AdMob_AdUnitId adUnit)
    {
        showDialog.Invoke(DialogIDs.NoAdDialog);
    }
    
    /// <summary>
    /// Loads the demo level flag from persistentDataPath. If the file is missing, it writes one
    /// with hasLevelsToPlay true and sets the in-memory field to match.
    /// </summary>
    public void CheckLevels()
    {
        // The file path is persistentDataPath plus demo_data; NoMoreLevels writes to the same
        // path.
        if (File.Exists(Application.persistentDataPath + Path.DirectorySeparatorChar.ToString() + "demo_data"))
        {
            string json = File.ReadAllText(Application.persistentDataPath + Path.DirectorySeparatorChar.ToString() +
                "demo_data");
            demoData = JsonUtility.FromJson<DemoData>(json);
            hasLevelsToPlay = demoData.hasLevelsToPlay;
        }
        else
        {
            DemoData createDemoData = new DemoData();
            createDemoData.hasLevelsToPlay = true;
            hasLevelsToPlay = createDemoData.hasLevelsToPlay;

            File.WriteAllText(Application.persistentDataPath + Path.DirectorySeparatorChar.ToString() + "demo_data",
                JsonUtility.ToJson(createDemoData));
        }
    }

    public void NoMoreLevels()
    {
        hasLevelsToPlay = false;
        // When the file is absent only the in-memory flag changes, and a later CheckLevels writes
        // a new file with true.
        if (File.Exists(Application.persistentDataPath + Path.DirectorySeparatorChar.ToString() + "demo_data"))
        {
            DemoData createDemoData = new DemoData();
            createDemoData.hasLevelsToPlay = hasLevelsToPlay;

            File.WriteAllText(Application.persistentDataPath + Path.DirectorySeparatorChar.ToString() + "demo_data",
                JsonUtility.ToJson(createDemoData));
        }
    }

    public void CloseIntro()
    {
        // For a first-time player music is allowed only from here on; returning players get it in
        // Start.
        canPlayMusic = true;
        introObject.SetActive(false);
        
        FirebaseAnalyticsEvents.LogDependentEvent("intro_finish", FirebaseAnalyticsEvents.LogType.FtuOnly, FirebaseAnalyticsEvents.Suffix._click);
        // The finish action and its key run only while the introDone key is absent.
        if (!PlayerPrefs.HasKey(BG_ProfileData.Instance.profileName + "introDone"))
        {
            PlayerPrefsX.SetBool(BG_ProfileData.Instance.profileName + "introDone", true);

            if (BgIntroController.instance)
            {
                BgIntroController.instance.onIntroFinishAction?.Invoke();
            }
        }
    }

    public void SkipIntro()
    {
        CloseIntro();
    }

    void DialogClosed(DialogIDs arg0)
    {
        lastClosedDialog = arg0;
        
        // Closing a gameplay overlay, the level-done or shine dialog, or any close while the main
        // hub level is loaded, skips onCloseDialogAction.
        if (lastClosedDialog != DialogIDs.ShopEnergyDialogGameplay &&
            lastClosedDialog != DialogIDs.ToolsDialog &&
            lastClosedDialog != DialogIDs.LevelDone &&
            lastClosedDialog != DialogIDs.ShineDialog && 
            LevelManager.instance.singleLevel != BgLevelChoseMainHub.instance.mainHubLevel)
        {
            onCloseDialogAction.Invoke();
        }

        // Cutscene and tutorial closes reopen the queue even when the dialog was not recorded as
        // open.
        if (arg0 == DialogIDs.CutsceneDialog || arg0 == DialogIDs.TutorialDialog)
        {
            uiQueueFree = true;
        }
        
        bool isOpen = false;
        for (int i = 0; i < currentlyOpenDialogs.Count; i++)
        {
            if (currentlyOpenDialogs[i] == arg0)
            {
                isOpen = true;
            }
        }
        // Only a dialog in currentlyOpenDialogs reaches closeDialogActual; for example closing the
        // same dialog twice fires closeDialogActual once, and the second call only updates
        // lastClosedDialog and input.
        if(isOpen)
        {
            Debug.Log("Actually closing dialog " + arg0.ToString());

            closeDialogActual?.Invoke(arg0);
            RemoveFromOpenDialogs(arg0);
            if (arg0 == DialogIDs.CutsceneDialog)
            {
                cutsceneBlocker = false;
            }
            // Each close gives the queue another pass, which may show the next waiting dialog.
            CheckQueue();
        }
        
        // Inputs are re-enabled after every close request, whether or not the dialog was open.
        InputManager.instance.EnableInputs();
    }
    
    void DialogShown(DialogIDs arg0)
    {
        StartCoroutine(DialogShownCoroutine(arg0));
    }
    
    /// <summary>
    /// The body has no yield before its end, so StartCoroutine runs all of it within the
    /// DialogShown call.
    /// </summary>
    IEnumerator DialogShownCoroutine(DialogIDs arg0)
    {
        lastOpenedDialog = arg0;
        onShowDialogAction.Invoke();

        // While a cutscene or tutorial holds the queue, character dialogues open at once without
        // queueing and every other request waits.
        if (uiQueueFree == false)
        {
            if (arg0 == DialogIDs.CharacterDialoguesDialog)
            {
                showDialogActual?.Invoke(DialogIDs.CharacterDialoguesDialog);
                AddToOpenDialogs(arg0);
            }
            else
            {
                AddToQueue(arg0);
            }
        }
        else
        {
            if (arg0 == DialogIDs.CutsceneDialog || arg0 == DialogIDs.TutorialDialog)
            {
                AddToQueue(arg0);
            }
            else
            {
                if (CurrentlyOpenDialogsExceptHubAndGameplay())
                {
                    AddToQueue(arg0);
                }
                else
                {
                    AddToQueue(arg0);
                }   
            }
            
            // CheckQueue may show this request now or leave it queued for a later pass.
            CheckQueue();
        }
        yield break;
    }
    
    /// <summary>
    /// With isOnlyOpenDialog the dialog must be the sole open one: [TutorialDialog] gives true,
    /// [MainHub, TutorialDialog] gives false.
    /// </summary>
    public bool IsCurrentlyOpenDialog(DialogIDs dialog, bool isOnlyOpenDialog = false)
    {
        bool isOpen = false;
        for (int i = 0; i < currentlyOpenDialogs.Count; i++)
        {
            if (currentlyOpenDialogs[i] == dialog)
            {
                isOpen = true;
            }
        }
        if (isOnlyOpenDialog)
        {
            if ((currentlyOpenDialogs.Count == 1) & isOpen == true)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        else
        {
            return isOpen;
        }
    }
    
    /// <summary>
    /// Returns true as soon as some open dialog differs from some listed entry; with nothing open
    /// or an empty list it returns false.
    /// </summary>
    public bool CurrentlyOpenDialogsExcept(List<DialogIDs> exceptionDialog)
    {
        bool willCheck = false;
        for (int i = 0; i < currentlyOpenDialogs.Count; i++)
        {
            for (int j = 0; j < exceptionDialog.Count; j++)
            {
                if (exceptionDialog[j] != currentlyOpenDialogs[i])
                {
                    willCheck = true;
                }
            }
        }
        return willCheck;
    }
    
    /// <summary>
    /// True when any open dialog is outside MainHub, GamePlayMenu, LevelDone and ToolsDialog; for
    /// example [MainHub, LevelDone] gives false and [MainHub, ShineDialog] gives true.
    /// </summary>
    public bool CurrentlyOpenDialogsExceptHubAndGameplay()
    {
        bool willCheck = false;
        for (int i = 0; i < currentlyOpenDialogs.Count; i++)
        {
            if(currentlyOpenDialogs[i] != DialogIDs.MainHub && 
               currentlyOpenDialogs[i] != DialogIDs.GamePlayMenu && 
               currentlyOpenDialogs[i] != DialogIDs.LevelDone  && 
               currentlyOpenDialogs[i] != DialogIDs.ToolsDialog)
            {
                willCheck = true;
            }
        }
        return willCheck;
    }

    /// <summary>
    /// True when dialogConditions holds any entry for the dialog; the entry's isAdditive value is
    /// not read.
    /// </summary>
    public bool CheckIfDialogAdditive(DialogIDs dialog)
    {
        bool additive = false;
        for (int i = 0; i < dialogConditions.Count; i++)
        {
            if (dialogConditions[i].dialog == dialog)
            {
                additive = true;
            }
        }

        return additive;
    }
    
    public bool CurrentlyOpenTutorial()
    {
        bool foundTutorial = false;
        for (int i = 0; i < currentlyOpenDialogs.Count; i++)
        {
            if(currentlyOpenDialogs[i] == DialogIDs.TutorialDialog)
            {
                foundTutorial = true;
            }
        }
        return foundTutorial;
    }

    /// <summary>
    /// If a dialog is listed twice the first entry wins; null means the dialog has no rule.
    /// </summary>
    public DialogCondition GetConditionForDialog(DialogIDs dialog)
    {
        for (int i = 0; i < dialogConditions.Count; i++)
        {
            if (dialogConditions[i].dialog == dialog)
            {
                return dialogConditions[i];
            }
        }
        return null;
    }
    
    /// <summary>
    /// Scans the whole queue in order and keeps the last entry that qualifies, so only one dialog
    /// is shown per pass and later passes pick up the rest.
    /// </summary>
    public void CheckQueue()
    {
        if (uiElementsQueue.Count > 0)
        {
            bool showingDialog = false;
            int chosenIndex = 0;
            for (int i = 0; i < uiElementsQueue.Count; i++)
            {
                DialogCondition dialogCondition = GetConditionForDialog(uiElementsQueue[i]);
                
                // A dialog with no rule waits whenever a dialog outside the hub, gameplay,
                // level-done and tools group is open, though a TasksDialog may still pass while a
                // tutorial is open.
                if (dialogCondition == null)
                {
                    if (CurrentlyOpenDialogsExceptHubAndGameplay())
                    {
                        if (!CurrentlyOpenTutorial() || uiElementsQueue[i] != DialogIDs.TasksDialog)
                        {
                            // Returning ends the whole pass, dropping any candidate found earlier
                            // in it.
                            return;
                        }
                    }
                    
                    showingDialog = true;
                    chosenIndex = i; 
                    continue;
                }
                
                // A non-additive rule also ends the pass while other dialogs are open; additive
                // ones may open on top of them.
                if (CurrentlyOpenDialogsExceptHubAndGameplay() && dialogCondition.isAdditive == false)
                {
                    return;
                }
                
                switch (dialogCondition.conditionType)
                {
                    case DialogConditionType.MAIN_HUB_ENABLED:
                    {
                        if (BgMainHubDialog.instance != null)
                        {
                            if (BgMainHubDialog.instance.gameObject.activeInHierarchy && BgMainHubDialog.instance.isMainHubEnabled)
                            {
                                showingDialog = true;
                                chosenIndex = i;
                            }
                        }
                        else
                        {
                            // Without a main hub, a fresh wait calls CheckQueue again once the hub
                            // exists and is enabled.
                            if (mainHubCoroutine != null)
                            {
                                StopCoroutine(mainHubCoroutine);
                            }

                            mainHubCoroutine = StartCoroutine(WaitForMainHubCoroutine());
                        }

                        continue;
                    }
                    case DialogConditionType.TUTORIAL:
                    {
                        // Any one of these four screens being active is enough for a tutorial rule
                        // to qualify.
                        if (BgMainHubDialog.instance != null && BgMainHubDialog.instance.gameObject.activeInHierarchy)
                        {
                            showingDialog = true;
                            chosenIndex = i;
                        }
                        if (GameplayScreen.instance != null && GameplayScreen.instance.gameObject.activeInHierarchy)
                        {
                            showingDialog = true;
                            chosenIndex = i;
                        }
                        if (BgTaskDialog.instance != null && BgTaskDialog.instance.gameObject.activeInHierarchy)
                        {
                            showingDialog = true;
                            chosenIndex = i;
                        }
                        if (BgUpgradeDialog.instance != null && BgUpgradeDialog.instance.gameObject.activeInHierarchy)
                        {
                            showingDialog = true;
                            chosenIndex = i;
                        }

                        continue;
                    }
                    case DialogConditionType.NONE:
                    {
                        // A NONE rule qualifies only for an additive dialog.
                        if (dialogCondition.isAdditive)
                        {
                            showingDialog = true;
                            chosenIndex = i;   
                        }

                        continue;
                    }
                }
            }

            // With no candidate, the queue is retried after the main hub wait.
            if (showingDialog == false)
            {
                if (mainHubCoroutine != null)
                {
                    StopCoroutine(mainHubCoroutine);
                }

                mainHubCoroutine = StartCoroutine(WaitForMainHubCoroutine());
                return;
            }
            
            // Example: queue [A with no rule, B with an additive NONE rule] while only MainHub is
            // open; both qualify, index 1 is kept, so B shows now and A waits for the next pass.
            StartCoroutine(ShowDialogActualCoroutine(chosenIndex));
        }
    }

    IEnumerator ShowDialogActualCoroutine(int targetIndex)
    {
        // StartCoroutine runs this body up to its first yield at once, so targetIndex still
        // matches the queue CheckQueue just scanned.
        DialogIDs dialog = uiElementsQueue[targetIndex];
        
        if(cutsceneBlocker == true && dialog != DialogIDs.CutsceneDialog)
        {
            // The entry stays queued for a later pass while a cutscene blocks.
            yield break;
        }
        
        // Removed before the tutorial delay, so a pass that runs during the wait cannot pick the
        // same entry again.
        uiElementsQueue.RemoveAt(targetIndex);
        
        if (dialog == DialogIDs.TutorialDialog)
        {
            yield return new WaitForSeconds(0.5f);
        }
        
        showDialogActual?.Invoke(dialog);
        
        Debug.Log("Show dialog actual: " + dialog);
        
        AddToOpenDialogs(dialog);

        // Cutscenes and tutorials hold the queue until DialogClosed sees them close.
        if (dialog == DialogIDs.CutsceneDialog || dialog == DialogIDs.TutorialDialog)
        {
            uiQueueFree = false;
        }
        
        InputManager.instance.EnableInputs();
    }
    
    IEnumerator WaitForMainHubCoroutine()
    {
        // Two waits are needed because the hub object must exist before its isMainHubEnabled flag
        // can be read.
        yield return new WaitUntil(() => BgMainHubDialog.instance != null);

        yield return new WaitUntil(() => BgMainHubDialog.instance.isMainHubEnabled);
        
        CheckQueue();
    }
    
    IEnumerator WaitForQueue()
    {
        List<DialogIDs> dialogsOpenCompatibility = new List<DialogIDs>();
        dialogsOpenCompatibility.Add(DialogIDs.MainHub);
        dialogsOpenCompatibility.Add(DialogIDs.GamePlayMenu);
        
        // Resumes once nothing is open or some dialog outside the hub group is open, then retries
        // the queue.
        yield return new WaitUntil(() => currentlyOpenDialogs.Count == 0 || CurrentlyOpenDialogsExceptHubAndGameplay());
        
        CheckQueue();
    }

    void AddToOpenDialogs(DialogIDs dialogID)
    {
        bool alreadyOpen = false;
        for (int i = 0; i < currentlyOpenDialogs.Count; i++)
        {
            if (currentlyOpenDialogs[i] == dialogID)
            {
                alreadyOpen = true;
            }
        }

        if(alreadyOpen == false)
        {
            currentlyOpenDialogs.Add(dialogID);
        }
    }
    
    /// <summary>
    /// Ignores IDs already queued or open, so each dialog is pending at most once.
    /// </summary>
    public void AddToQueue(DialogIDs dialogIDs)
    {
        Debug.Log("<color=orange>Add Dialog: </color>" + dialogIDs);
        bool alreadyInQueue = false;
        foreach(var dialog in uiElementsQueue)
        {
            if(dialog == dialogIDs)
            {
                alreadyInQueue = true;
            }
        }
        
        bool alreadyOpen = false;
        for (int i = 0; i < currentlyOpenDialogs.Count; i++)
        {
            if (currentlyOpenDialogs[i] == dialogIDs)
            {
                alreadyOpen = true;
            }
        }
        
        if(alreadyInQueue == true || alreadyOpen == true)
        {
            return;
        }

        // Each accepted request starts its own WaitForQueue retry.
        queueWaitingCoroutine = StartCoroutine(WaitForQueue());
        
        uiElementsQueue.Add(dialogIDs);
    }

    void RemoveFromOpenDialogs(DialogIDs dialogID)
    {
        bool alreadyOpen = false;
        for (int i = 0; i < currentlyOpenDialogs.Count; i++)
        {
            if (currentlyOpenDialogs[i] == dialogID)
            {
                alreadyOpen = true;
            }
        }

        if (alreadyOpen == true)
        {
            // AddToOpenDialogs keeps IDs unique, so Remove clears the single entry.
            currentlyOpenDialogs.Remove(dialogID);
        }
    }

    void FixNotches()
    {
        // Safe-area insets are scaled to a 2688-wide reference; for example a width of 1344 gives
        // percentageDiv 0.5, and a safe area at x 44 with width 1256 gives left 88 and right
        // (1344-44-1256)/0.5 = 88 reference units.
        Vector2 res = new Vector2(2688, 1242);
       
        var percentageDiv = Screen.width/res.x;

        // Only horizontal insets are applied; with a full-width safe area the offsets change only
        // when IsOldAndBig is true.
        if(Screen.safeArea.width != Screen.width)
        {
            float left1 = Screen.safeArea.x / percentageDiv;

            float right = (Screen.width - Screen.safeArea.x - Screen.safeArea.width) / percentageDiv;
           
           middlePanel.offsetMin = new Vector2(left1, 0);
           middlePanel.offsetMax = new Vector2(-right, 0);
        }
        else
        { 
            if (IsOldAndBig())
            {
                middlePanel.offsetMin = new Vector2(112, 0);
                middlePanel.offsetMax = new Vector2(-112, 0);
            }
        }
    }

    /// <summary>
    /// Static, so the last seen values are shared by all instances and outlast scene loads; the
    /// zero starting values make the first Update call FixNotches.
    /// </summary>
    private static ScreenOrientation lastOrientation = ScreenOrientation.LandscapeLeft;
    private static Vector2 lastResolution = Vector2.zero;
    private static Rect lastSafeArea = Rect.zero;

    void Update()
    {
        if (Application.isMobilePlatform)
        {
            if (Screen.orientation != lastOrientation)
            {
                lastOrientation = Screen.orientation;
                FixNotches();
            }
        }
        
        if (Screen.safeArea != lastSafeArea)
        {
            lastSafeArea = Screen.safeArea;
            FixNotches();
        }

        if (Screen.width != lastResolution.x || Screen.height != lastResolution.y)
        {
            lastResolution = new Vector2((float) Screen.width, (float) Screen.height);
            FixNotches();
        }

        // Escape asks for the quit confirmation through the normal show path unless a shine,
        // cutscene or character dialogue dialog is open.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            if (!IsCurrentlyOpenDialog(DialogIDs.ShineDialog, false) && !IsCurrentlyOpenDialog(DialogIDs.CutsceneDialog, false) &&
                !IsCurrentlyOpenDialog(DialogIDs.CharacterDialoguesDialog, false))
            {
                DialogShown(DialogIDs.AreYouSureQuitDialog);
            }
        }
    }
    
    bool IsOldAndBig()
    {
        // Aspect ratios above 2 count as wide; for example 2688 by 1242 is about 2.16.
        if (getSDKInt() < 28 && (float) Screen.width / Screen.height > 2f)
        {
            return true;
        }
        else
        {
            return false;
        }
    }

    static int getSDKInt()
    {
        return 100;
    }

    public void BlockGameplay()
    {
        gameplayBlocker.SetActive(true);
    }

    public void UnblockGameplay()
    {
        if (gameplayBlocker != null)
        {
            gameplayBlocker.SetActive(false);
        }
    }
    

    public void CharacterVisibility(bool state)
    {
        // Does nothing when no timeline controller exists; the characters object is read again on
        // each call.
        if (BgTimelineController.instance != null)
        {
            characters = BgTimelineController.instance.characters;
            characters.SetActive(state);
        }
    }

    public void ShopIsOpening(ButtonAction.ShopOpenedFrom temp)
    {
        shopOpenedFrom = temp;
        // Copied now because later shows overwrite lastOpenedDialog, and CloseShop needs the
        // dialog from before the shop opened.
        tempLastDialog = lastOpenedDialog;
    }

    public void CloseShop()
    {
        // All four shop dialogs get a close request; for any that are not open it never reaches
        // closeDialogActual.
        closeDialog.Invoke(DialogIDs.MainShopDialog);
        closeDialog.Invoke(DialogIDs.SkipsShopDialog);
        closeDialog.Invoke(DialogIDs.HintsShopDialog);
        closeDialog.Invoke(DialogIDs.CoinsShopDialog);

        switch (shopOpenedFrom)
        {
            case ButtonAction.ShopOpenedFrom.MainMenu:
                showDialog.Invoke(DialogIDs.MainMenu);
                break;
            case ButtonAction.ShopOpenedFrom.GamePlay:
                showDialog.Invoke(DialogIDs.GamePlayMenu);
                break;
            case ButtonAction.ShopOpenedFrom.LastOpenedDialog:
                showDialog.Invoke(tempLastDialog);
                break;
            default:
                // An enum value without a case here throws.
                throw new ArgumentOutOfRangeException();
        }
    }

    public void CloseDialogWithDelay(DialogIDs dialog, float delay = 0.5f)
    {
        // The delay runs as a coroutine on this object, so it stops if the object is disabled or
        // destroyed before it ends.
        StartCoroutine(LateCloseDialogWithDelay(dialog, delay));
    }

    IEnumerator LateCloseDialogWithDelay(DialogIDs dialog, float delay)
    {
        yield return new WaitForSeconds(delay);
        closeDialog.Invoke(dialog);
    }

    public void ShowDialogWithDelay(DialogIDs dialog, float delay = 0.5f)
    {
        StartCoroutine(LateShowDialogWithDelay(dialog, delay));
    }

    IEnumerator LateShowDialogWithDelay(DialogIDs dialog, float delay)
    {
        // Hub animator triggers are reset before the wait, not at the moment the hub is shown.
        if (dialog == DialogIDs.MainHub)
        {
            if (BgMainHubDialog.instance)
            {
                BgMainHubDialog.instance.ResetAnimatorTriggers();
            }
        }
        
        yield return new WaitForSeconds(delay);
        showDialog.Invoke(dialog);
    }

    public void Quit()
    {
        // Application.Quit has no effect in the Unity editor.
        Application.Quit();
    }
}
