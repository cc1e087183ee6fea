// Daily rewards and spin the wheel.
using System;
using System.Collections.Generic;
using Economy;
using Economy.Inventory;
using Economy.Rewards;
using TMPro;
using TorbeNex.AdsSystem;
using TorbeNex.AdsSystem.Core;
using TorbeNex.AdsSystem.Editable;
using UnityEngine;
using UnityEngine.UI;
using UnityStandIn;
using Xunit;

public class DailyRewardTests : GameTest, IDisposable
{
    /// <summary>
    /// Dialog ids sent through UIManager.showDialog, in order, from EndScene's Step on. Tests
    /// compare the whole list, so a repeated request shows up as a second entry.
    /// </summary>
    private readonly List<DialogIDs> shown = new List<DialogIDs>();
    /// <summary>
    /// Dialog ids sent through UIManager.closeDialog, recorded the same way as the shown list.
    /// </summary>
    private readonly List<DialogIDs> closed = new List<DialogIDs>();

    /// <summary>Unhooks the static ad and collect events, as closing the dialogs does, before the world is cleared.</summary>
    void IDisposable.Dispose()
    {
        // Disabling runs each controller's OnDisable while its objects still exist. This has to
        // happen before Dispose clears the scene, or the static handlers would stay hooked into
        // later tests.
        foreach (DailyRewardUIController chests in UnityEngine.Object.FindObjectsOfType<DailyRewardUIController>())
        {
            chests.enabled = false;
        }
        // Only the chest and ad tests create a DailyRewardController, so the static instance is
        // null in the others.
        if (DailyRewardController.instance != null)
        {
            DailyRewardController.instance.enabled = false;
        }
        Dispose();
    }

    /// <summary>
    /// A RectTransform lets Button and TextMeshProUGUI be added. SetParent with false keeps local
    /// values, and a null parent leaves the object at the scene root.
    /// </summary>
    private static GameObject Ui(string name, Transform parent = null)
    {
        GameObject go = new GameObject(name, typeof(RectTransform));
        go.transform.SetParent(parent, false);
        return go;
    }

    /// <summary>MainScene's profile and economy, and UIManager, whose dialog requests are recorded (its queue is not this route).</summary>
    private UserInventory BeginScene()
    {
        Host.BeginScene();
        Make<BG_ProfileData>("ProfileData").profileName = "Ana";
        // The inventory is a fresh asset, so balances start at its defaults. The chest test's 3 +
        // 2 hints and 3 + 5 time rely on a start of 3 each.
        UserInventory inventory = ScriptableObject.CreateInstance<UserInventory>();
        Make<EconomyManager>("EconomyManager").inventory = inventory;
        Make<UIManager>("UIManager").enabled = false;
        return inventory;
    }

    private void EndScene()
    {
        Host.EndScene();
        // The listeners are added after Host.EndScene, when UIManager.instance exists. Requests
        // made during the following Step and later are recorded.
        UIManager.instance.showDialog.AddListener(shown.Add);
        UIManager.instance.closeDialog.AddListener(closed.Add);
        Host.Step();
    }

    private static RewardableItem Coins(int amount)
    {
        // One coin reward of the given amount. Tests use the amount to tell which list entry was
        // granted.
        RewardableItem item = ScriptableObject.CreateInstance<RewardableItem>();
        item.rewards = new List<RewardableItem.OneReward> { new RewardableItem.OneReward { itemType = RewardableItem.OneReward.ItemType.Coins, amount = amount } };
        return item;
    }

    /// <summary>Profile "Ana" last played the given days ago with the saved streaks; MainScene's DayStreak wakes.</summary>
    private static void WakeDayStreak(int daysAgo, int streak, int reward, bool unlocked = false)
    {
        // Host.Reset runs first, so the prefs written below are what the new DayStreak reads when
        // it wakes.
        Host.Reset();
        // Stored as the DateTime.ToBinary value in text form, the same form the launch test parses
        // back with Convert.ToInt64 and DateTime.FromBinary.
        PlayerPrefs.SetString("AnaLastPlayedDateTime", DateTime.Now.AddDays(-daysAgo).ToBinary().ToString());
        // The streak key carries the profile name, but the reward counter and the unlock flag
        // below do not. Every profile shares them.
        PlayerPrefs.SetInt("AnaDayStreak", streak);
        PlayerPrefs.SetInt("DayStreakReward", reward);
        PlayerPrefsX.SetBool("dailysUnlocked", unlocked);
        Make<BG_ProfileData>("ProfileData").profileName = "Ana";
        // DayStreak does its date check as soon as it is made; the asserts follow with no Step in
        // between.
        Make<DayStreak>("DayStreak");
    }

    [Fact]
    public void PlayingTheNextDayExtendsTheStreakAMissedDayResetsItAndTheRewardWrapsAfterFive()
    {
        List<int> highest = new List<int>();
        // Goals other than DAYS_IN_A_ROW are recorded as -1, so a report on the wrong goal would
        // break the expected list.
        DayStreak.SetAchievementHighest listener = (goal, value) => highest.Add(goal == GoalType.DAYS_IN_A_ROW ? value : -1);
        DayStreak.OnSetAchievementHighest += listener;
        try
        {
            // Played yesterday at streak 3: the streak becomes 4 and is reported. The locked
            // reward counter stays at 3.
            WakeDayStreak(1, 3, 3);
            Assert.Equal(4, PlayerPrefs.GetInt("AnaDayStreak"));
            Assert.Equal(3, PlayerPrefs.GetInt("DayStreakReward"));
            Assert.Equal(new[] { 4 }, highest);

            // Three days' gap: streak and reward counter both drop to 1, and nothing new is
            // reported (the list still holds only 4).
            WakeDayStreak(3, 4, 4);
            Assert.Equal(1, PlayerPrefs.GetInt("AnaDayStreak"));
            Assert.Equal(1, PlayerPrefs.GetInt("DayStreakReward"));

            // Yesterday at streak 5: the streak goes to 6 and 6 is reported. While rewards are
            // locked, the counter of 6 is kept.
            WakeDayStreak(1, 5, 6);
            Assert.Equal(6, PlayerPrefs.GetInt("DayStreakReward"));
            // The same wake with rewards unlocked: the counter of 6 is past five and wraps to 1.
            // Streak 6 is reported again, giving 4, 6, 6.
            WakeDayStreak(1, 5, 6, true);
            Assert.Equal(1, PlayerPrefs.GetInt("DayStreakReward"));
            Assert.Equal(new[] { 4, 6, 6 }, highest);
        }
        finally
        {
            // The event is static, so it is removed in finally; otherwise this listener would keep
            // appending during later tests.
            DayStreak.OnSetAchievementHighest -= listener;
        }
    }

    /// <summary>A launch of MainScene for a profile ("Ana" unless named): the day controller, achievements (one DAYS_IN_A_ROW goal) and their listener, daily rewards and the day streak.</summary>
    private Achievement LaunchWithDayStreak(string profile = "Ana")
    {
        // Each call stands for a fresh launch. Prefs saved by an earlier run's Host.Quit remain,
        // which the launch test's asserts depend on.
        Host.Reset();
        Host.SetDataFolder(dataFolder);
        Achievement daysInARow = ScriptableObject.CreateInstance<Achievement>();
        daysInARow.goalType = GoalType.DAYS_IN_A_ROW;
        // One active step of seven days. The launch test reads its current amount as the streak
        // after a day-old run.
        daysInARow.step = new AchievementStep { goalAmount = 7, isActive = true };
        Host.BeginScene();
        Make<BG_ProfileData>("ProfileData").profileName = profile;
        Make<BgDayController>("BgDayController");
        AchievementController achievements = Make<AchievementController>("AchievementController");
        achievements.achievements = new List<Achievement> { daysInARow };
        Make<AchievementListener>("AchievementListener").achievementController = achievements;
        Make<DailyRewardController>("DailyRewardController");
        Make<DayStreak>("DayStreak");
        Host.EndScene();
        // One frame runs, so the controllers' start-up work is done before the caller asserts.
        Host.Step();
        return daysInARow;
    }

    [Fact]
    public void ARunThatEndsStoresTheProfilesDayAndTheNextDaysRunRaisesTheStreakItsAchievementAndKeepsTheUnlockAndASecondProfileStartsItsOwn()
    {
        // A first launch has no last-played date, so no streak key is written yet.
        LaunchWithDayStreak();
        Assert.False(PlayerPrefs.HasKey("AnaDayStreak"));
        // Quitting stores the date of the run for the profile; only the date part is compared,
        // since the time moves on.
        Host.Quit();
        Assert.Equal(DateTime.Now.Date, DateTime.FromBinary(Convert.ToInt64(PlayerPrefs.GetString("AnaLastPlayedDateTime"))).Date);

        // Later the same day the streak starts; the player unlocks the daily rewards.
        LaunchWithDayStreak();
        // A launch on the same day as the stored date starts the streak at 1, and the reward
        // counter at 1.
        Assert.Equal(1, PlayerPrefs.GetInt("AnaDayStreak"));
        Assert.Equal(1, PlayerPrefs.GetInt("DayStreakReward"));
        DayStreak.Instance.UnlockDailyRewards();
        Host.Quit();

        // As if that run had ended yesterday.
        PlayerPrefs.SetString("AnaLastPlayedDateTime", DateTime.Now.AddDays(-1).ToBinary().ToString());
        // The edited date is saved so the next launch reads it and not the value Quit stored.
        PlayerPrefs.Save();
        Achievement daysInARow = LaunchWithDayStreak();
        // One day later the streak rises to 2, the DAYS_IN_A_ROW step counts 2, and the earlier
        // unlock is still set.
        Assert.Equal(2, PlayerPrefs.GetInt("AnaDayStreak"));
        Assert.Equal(2, daysInARow.step.GetCurrentAmount());
        Assert.True(DayStreak.Instance.dailyRewardsUnlocked);

        // A second profile's streak starts though the shared reward counter is already there.
        LaunchWithDayStreak("Ben");
        // Ben's first run only stores his date. His second run starts BenDayStreak at 1, even
        // though DayStreakReward already exists from Ana.
        Host.Quit();
        LaunchWithDayStreak("Ben");
        Assert.Equal(1, PlayerPrefs.GetInt("BenDayStreak"));
    }

    [Fact]
    public void CollectingTodaysChestOpensItAdvancesTheStreakAndHandsOverToTheAnimationDialogOnce()
    {
        // Counter 2 means the day-2 chest is today's and day 1 counts as already opened.
        PlayerPrefs.SetInt("DayStreakReward", 2);
        BeginScene();
        DailyRewardController controller = Make<DailyRewardController>("DailyRewardController");
        // The counter value 2 selects index 1, so Coins(20) is the reward expected after
        // collecting.
        controller.dailyRewards = new List<RewardableItem> { Coins(10), Coins(20), Coins(30) };
        GameObject dialog = Ui("DailyRewardDialog");
        DailyRewardDialog days = dialog.AddComponent<DailyRewardDialog>();
        DailyRewardUIController chests = dialog.AddComponent<DailyRewardUIController>();
        // The chest fields are named openChestDay1 to glowDay5 and are set by reflection, one of
        // each kind for days 1 to 5.
        foreach (string field in new[] { "openChestDay", "closedChestDay", "glowDay" })
        {
            for (int d = 1; d <= 5; d++)
            {
                Set(chests, field + d, Ui(field + d, dialog.transform));
            }
        }
        // Six buttons, indexed by day, with index 0 unused by the asserts. Every one calls
        // CollectReward, so a second click can be checked as well as the first.
        for (int d = 0; d < 6; d++)
        {
            days.rewardButtons.Add(Ui("Day" + d, dialog.transform).AddComponent<Button>());
            days.rewardButtons[d].onClick.AddListener(controller.CollectReward);
        }
        chests.collectReward = Ui("Collect", dialog.transform).AddComponent<Button>();
        chests.collectReward.onClick.AddListener(controller.CollectReward);
        // The double button gets no listener; the test only checks that collecting disables it
        // too.
        chests.collectDoubleReward = Ui("Double", dialog.transform).AddComponent<Button>();
        EndScene();
        // With counter 2, day 1's button is off and its chest open, while day 2's button is live
        // and its glow shown.
        Assert.False(days.rewardButtons[1].interactable);
        Assert.True(days.rewardButtons[2].interactable);
        Assert.True(chests.openChestDay1.activeSelf && !chests.closedChestDay1.activeSelf && chests.glowDay2.activeSelf);

        // ClickButton reports whether the click reached an interactable button.
        Assert.True(Host.ClickButton(days.rewardButtons[2].gameObject));
        Host.Run(0.4f);
        // By 0.4 s the collect is done: the flag is 1 and the counter is 3. The current reward is
        // entry 1, chest 2 shows open, and both collect buttons are disabled.
        Assert.Equal(1, PlayerPrefs.GetInt("DailyRewardCollected"));
        Assert.Equal(3, PlayerPrefs.GetInt("DayStreakReward"));
        Assert.Same(controller.dailyRewards[1], controller.currentReward);
        Assert.True(chests.openChestDay2.activeSelf && !chests.closedChestDay2.activeSelf);
        Assert.False(chests.collectReward.interactable || chests.collectDoubleReward.interactable);
        // By 0.9 s in all, the chest dialog has closed and the animation dialog has been
        // requested, once each.
        Host.Run(0.5f);
        Assert.Equal(new[] { DialogIDs.DailyRewardDialog }, closed);
        Assert.Equal(new[] { DialogIDs.DailyRewardAnimationDialog }, shown);

        // A second click after collecting changes nothing: the counter stays 3 and no second
        // dialog is requested.
        Host.ClickButton(days.rewardButtons[2].gameObject);
        Host.Run(1f);
        Assert.Equal(3, PlayerPrefs.GetInt("DayStreakReward"));
        Assert.Single(shown);
    }

    [Fact]
    public void TheHintTapsUntilASpinAndTheAutoStoppedWheelGrantsTheSlotUnderThePin()
    {
        UserInventory inventory = BeginScene();
        HintHandController hand = Make<HintHandController>("HintHand");
        hand.gameObject.AddComponent<Animator>();
        hand.assetBarHand = Ui("AssetBarHand").transform;
        hand.assetBarHand.gameObject.AddComponent<Animator>();
        hand.spriteMask = new GameObject("SpriteMask");
        GameObject dialog = Ui("SpinTheWheelDialog");
        dialog.SetActive(false);
        SpinTheWheelDialog wheel = dialog.AddComponent<SpinTheWheelDialog>();
        // Eight coin items, 10 to 80, each with a control button. Item i pays 10 * (i + 1) coins.
        for (int i = 0; i < 8; i++)
        {
            wheel.rewardableItems.Add(Coins(10 * (i + 1)));
            wheel.controlButtons.Add(Ui("Button" + i, dialog.transform));
        }
        // One visual slot is enough to check that it shows item 0's type and amount ("X10", coins
        // object only).
        SpinTheWheelReward slot = Ui("Slot0", dialog.transform).AddComponent<SpinTheWheelReward>();
        slot.rewards = new List<GameObject> { Ui("Coins", slot.transform), Ui("Hints", slot.transform), Ui("Skips", slot.transform) };
        slot.amountText = Ui("Amount", slot.transform).AddComponent<TextMeshProUGUI>();
        wheel.spinTheWheelRewards.Add(slot);
        // Button 3 starts hidden; it appears once the wheel has stopped.
        wheel.controlButtons[3].SetActive(false);
        wheel.wheelAnimator = Ui("Wheel", dialog.transform).AddComponent<Animator>();
        wheel.wheelPivot = wheel.wheelAnimator.GetComponent<RectTransform>();
        // Button 1 doubles as the stop dummy. It is hidden until the wheel spins and is what the
        // hint hand targets.
        wheel.stopButtonDummy = wheel.controlButtons[1];
        wheel.stopButtonDummy.SetActive(false);
        wheel.hasAutoStop = true;
        wheel.isPinInTheBottom = true;
        EndScene();
        dialog.SetActive(true);
        Host.Step();
        Assert.Equal("X10", slot.amountText.text);
        Assert.True(slot.rewards[0].activeSelf && !slot.rewards[1].activeSelf);

        // The hint hand taps the stop button every 3 s until the wheel is spun.
        Host.Run(3.8f);
        Assert.Equal(0, PlayerPrefs.GetInt("spinWheel"));
        Assert.Equal(wheel.stopButtonDummy.transform.position, hand.transform.position);

        wheel.StartSpinning();
        Host.Run(1f);
        // After a second of spinning the animator speed has reached maxSpeed, and the stop dummy
        // is shown.
        Assert.True(wheel.wheelAnimator.speed >= wheel.maxSpeed);
        Assert.True(wheel.controlButtons[1].activeSelf);
        // The animation left the wheel at 100 degrees; the pin at the bottom reads 280: slot 6.
        wheel.wheelPivot.localEulerAngles = new Vector3(0, 0, 100);
        // Slot 6 is rewardableItems[6], built as Coins(10 * 7), hence the 70 coins. Stopping also
        // sets the speed to 0, shows button 3 and hides the stop dummy.
        Host.Run(10f);
        Assert.Equal(70, inventory.coinsBalance);
        Assert.Equal(0f, wheel.wheelAnimator.speed);
        Assert.True(wheel.controlButtons[3].activeSelf);
        Assert.False(wheel.controlButtons[1].activeSelf);
    }

    [Fact]
    public void TheChestDialogShowsTodaysAmountsGrantsThemOnItsEventAndReturnsToTheHub()
    {
        UserInventory inventory = BeginScene();
        // The other reward sources (event, offers, more games) only answer that they have none.
        Make<BG_EventController>("BG_EventController").enabled = false;
        Make<BG_SpecialOfferController>("BG_SpecialOfferController").enabled = false;
        Make<BG_DailyOfferController>("BG_DailyOfferController").enabled = false;
        Make<BgMoreGamesReward>("BgMoreGamesReward").enabled = false;
        DailyRewardController daily = Make<DailyRewardController>("DailyRewardController");
        // With day 4, the dialog sets the small_chest trigger on the chest animator when it opens.
        daily.day = 4;
        // Coins(0) is used as a template and turned into 2 hints, and a 5-time reward is added.
        // The chest then carries two reward types and leaves out coins.
        daily.currentReward = Coins(0);
        daily.currentReward.rewards[0].itemType = RewardableItem.OneReward.ItemType.Hints;
        daily.currentReward.rewards[0].amount = 2;
        daily.currentReward.rewards.Add(new RewardableItem.OneReward { itemType = RewardableItem.OneReward.ItemType.Time, amount = 5 });
        GameObject dialog = Ui("DailyRewardAnimationDialog");
        dialog.SetActive(false);
        BgDailyRewardAnimationController chest = dialog.AddComponent<BgDailyRewardAnimationController>();
        // Animator and text fields are set by reflection by name: the chest animator plus one
        // animator and one amount text per reward type.
        foreach (string part in new[] { "animator", "energyAnimator", "coinsAnimator", "hintAnimator", "skipAnimator", "timeAnimator" })
        {
            Set(chest, part, Ui(part, dialog.transform).AddComponent<Animator>());
        }
        foreach (string part in new[] { "energyRewardAmount", "coinRewardAmount", "hintRewardAmount", "skipRewardAmount", "timeRewardAmount" })
        {
            Set(chest, part, Ui(part, dialog.transform).AddComponent<TextMeshProUGUI>());
        }
        // The helper sits on the chest animator's object and forwards animation events to the
        // chest controller.
        BgDailyRewardAnimationEventHelper events = chest.animator.gameObject.AddComponent<BgDailyRewardAnimationEventHelper>();
        events.controller = chest;
        EndScene();

        // Activating the dialog sets the chest trigger and fills the amount texts with a leading
        // plus sign.
        dialog.SetActive(true);
        Assert.True(Host.IsTriggerSet(chest.animator, "small_chest"));
        Assert.Equal("+2", chest.hintRewardAmount.text);
        Assert.Equal("+5", chest.timeRewardAmount.text);

        // The chest animation's events, in its order.
        events.PlayRewardAnimation();
        // RewardItem fires reward_animation only on the animators of the types present and adds
        // the amounts to the inventory. Coins get neither.
        events.RewardItem();
        Assert.True(Host.IsTriggerSet(chest.hintAnimator, "reward_animation") && Host.IsTriggerSet(chest.timeAnimator, "reward_animation"));
        Assert.False(Host.IsTriggerSet(chest.coinsAnimator, "reward_animation"));
        Assert.Equal(3 + 2, inventory.hintsBalance);
        Assert.Equal(3 + 5, inventory.timeBalance);
        events.BackToDefault();
        // Back to default closes the animation dialog and, since no other source has a reward,
        // requests the main hub within 0.4 s.
        Host.Run(0.4f);
        Assert.Equal(new[] { DialogIDs.DailyRewardAnimationDialog }, closed);
        Assert.Equal(new[] { DialogIDs.MainHub }, shown);
    }

    [Fact]
    public void ADoubleRewardVideoCollectsAgainOnlyWhenARewardedVideoClosesAndOfflineShowsTheNoAdDialog()
    {
        // Counter 3 is the value the collected event should report when the double reward finally
        // pays out.
        PlayerPrefs.SetInt("DayStreakReward", 3);
        BeginScene();
        Make<BG_AdMob_Manager>("AdMobManager");
        DailyRewardController controller = Make<DailyRewardController>("DailyRewardController");
        EndScene();
        List<int> collected = new List<int>();
        DailyRewardController.DailyRewardCollected listener = collected.Add;
        DailyRewardController.OnDailyRewardCollected += listener;
        // Offline, so neither ad request can load a video.
        Host.InternetReachability = NetworkReachability.NotReachable;
        // Only one NoAdDialog is requested at once. The other two come from the delayed fallbacks.
        controller.PlayDoubleRewardAd(6);
        controller.PlayDoubleRewardAd(2);
        Assert.Equal(new[] { DialogIDs.NoAdDialog }, shown);
        // Neither request brought a video, so each one's no-ad fallback follows half a second later (the dialog queue keeps one open).
        Host.Run(0.6f);
        Assert.Equal(3, shown.Count);

        // The SDK's close callback reaches the placement that showed the ad (the ad itself is not shown on this build).
        BG_AdMob_AdPlacement placement = ScriptableObject.CreateInstance<BG_AdMob_AdPlacement>();
        // The placement is for day 2's double reward. Only its ad type changes between the two
        // close callbacks below.
        placement.location = Location.Day_2_Double;
        placement.adUnitId = ScriptableObject.CreateInstance<BG_AdMob_AdUnitId>();
        placement.adUnitId.adType = BG_AdMob_AdUnitId.AdType.Interstitial;
        // An interstitial closing grants nothing, even a second later.
        placement.DidShowAd();
        Host.Run(1f);
        Assert.Empty(collected);
        placement.adUnitId.adType = BG_AdMob_AdUnitId.AdType.RewardedVideo;
        // A rewarded video closing collects once: the event reports 3, the counter becomes 4, and
        // the animation dialog is requested after the three no-ad dialogs.
        placement.DidShowAd();
        Host.Run(1f);
        // Removed before the asserts, so a failing assert cannot leave the static event hooked
        // into later tests.
        DailyRewardController.OnDailyRewardCollected -= listener;
        Assert.Equal(new[] { 3 }, collected);
        Assert.Equal(4, PlayerPrefs.GetInt("DayStreakReward"));
        Assert.Equal(new[] { DialogIDs.NoAdDialog, DialogIDs.NoAdDialog, DialogIDs.NoAdDialog, DialogIDs.DailyRewardAnimationDialog }, shown);
    }

    [Fact]
    public void TheCosmeticWheelSpinsFromItsButtonAndCoastsToAStopFromTheOther()
    {
        Host.BeginScene();
        BgDailyRewardDialog wheel = Ui("BgDailyRewardDialog").AddComponent<BgDailyRewardDialog>();
        // Both curves rise linearly from 0 to 1 over half a second.
        wheel.speedUpCurve = AnimationCurve.Linear(0, 0, 0.5f, 1);
        wheel.slowDownCurve = AnimationCurve.Linear(0, 0, 0.5f, 1);
        wheel.wheelHolder = Ui("Wheel", wheel.transform).transform;
        wheel.spinButton = Ui("Spin", wheel.transform).AddComponent<Button>();
        wheel.stopSpinningButton = Ui("Stop", wheel.transform).AddComponent<Button>();
        Host.EndScene();
        Host.Step();
        // Before any spin, the stop button cannot be clicked.
        Assert.False(Host.ClickButton(wheel.stopSpinningButton.gameObject));

        Host.ClickButton(wheel.spinButton.gameObject);
        Host.Run(2f);
        // After two seconds the spin speed has settled at 15, and the spin button is disabled
        // while the wheel turns.
        Assert.Equal(15f, wheel.angle, 3);
        Assert.False(wheel.spinButton.interactable);
        float turned = wheel.wheelHolder.eulerAngles.z;
        Host.Step();
        // Each frame turns the holder by the current angle. Euler angles are read back in 0 to
        // 360, hence the modulo.
        Assert.Equal((turned + 15f) % 360f, wheel.wheelHolder.eulerAngles.z, 2);

        Host.ClickButton(wheel.stopSpinningButton.gameObject);
        Host.Run(2f);
        // Two seconds after stop the speed is 0. Half a second later the holder has not moved, and
        // the spin button works again.
        Assert.Equal(0f, wheel.angle);
        turned = wheel.wheelHolder.eulerAngles.z;
        Host.Run(0.5f);
        Assert.Equal(turned, wheel.wheelHolder.eulerAngles.z);
        Assert.True(wheel.spinButton.interactable);
    }
}
