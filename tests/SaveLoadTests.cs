// Save/load and reset.
using System;
using System.Collections.Generic;
using Economy;
using Economy.Inventory;
using Firebase;
using UnityEngine;
using UnityStandIn;
using Xunit;

/// <summary>
/// Each test builds a scene through Host, changes saved state through the game's classes, then
/// checks PlayerPrefs keys or rebuilds the scene to see the state read back. Keys begin with the
/// profile name, as in the profile name followed by LocalUserInventory.
/// </summary>
public class SaveLoadTests : GameTest
{
    /// <summary>What the inventory load at start needs: the profile, the economy with a fresh inventory asset, achievements, events and the loader.</summary>
    private static UserInventory BuildGame(string profile)
    {
        Host.BeginScene();
        // The profile name is set before any frame runs, because every key the inventory writes
        // starts with it.
        Make<BG_ProfileData>("ProfileData").profileName = profile;
        EconomyManager economy = Make<EconomyManager>("EconomyManager");
        // Each build gets a new UserInventory asset, so balances seen after a rebuild must come
        // from saved data and not from an object left in memory.
        economy.inventory = ScriptableObject.CreateInstance<UserInventory>();
        Make<AchievementController>("AchievementController");
        Make<BG_EventController>("BG_EventController");
        Make<FirebaseCustomController>("FirebaseCustomController");
        DorbeRia.BG_EnergySystem energy = Make<DorbeRia.BG_EnergySystem>("BG_EnergySystem");
        // Energy is capped at 100. The restart test uses 30 of it and expects 70 back.
        energy.maxEnergy = 100;
        energy.regenerateRate = 300;
        Host.EndScene();
        // Two frames run before the inventory is returned, so callers read it after the scene's
        // start-up has had frames to run.
        Host.RunFrames(2);
        return economy.inventory;
    }

    [Fact]
    public void SavedCoinsAndEnergyAreReadBackForTheProfileAfterARestart()
    {
        BuildGame("Ana").AddCoins(120);
        DorbeRia.BG_EnergySystem.Instance.UseEnergy(30);
        // The inventory is expected to be stored at once, with no quit, as text holding
        // "coinsBalance":120 under the profile name followed by LocalUserInventory.
        Assert.Contains("\"coinsBalance\":120", PlayerPrefs.GetString("AnaLocalUserInventory"));

        // Quit, then Reset, then pointing the host back at the same dataFolder makes a restart
        // that still sees the data written before.
        Host.Quit();
        Host.Reset();
        Host.SetDataFolder(dataFolder);
        Assert.Equal(120, BuildGame("Ana").coinsBalance);
        // The 100 maximum energy minus the 30 used gives the 70 expected after the restart.
        Assert.Equal(70, DorbeRia.BG_EnergySystem.Instance.currentEnergy);
    }

    [Fact]
    public void AProfileWithoutSavedDataStartsWithNoCoinsAndGetsItsOwnEntry()
    {
        UserInventory inventory = BuildGame("Ana");
        inventory.AddCoins(120);
        inventory.AddHints(2);

        // Renaming the profile and calling LoadInventory again moves the same inventory object
        // over to the other profile's entry.
        BG_ProfileData.Instance.profileName = "Bob";
        inventory.LoadInventory();
        Assert.Equal(0, inventory.coinsBalance);
        // A profile with no entry is expected to start with 0 coins and 5 hints, and to have its
        // own entry written at once.
        Assert.Equal(5, inventory.hintsBalance);
        Assert.Contains("\"coinsBalance\":0", PlayerPrefs.GetString("BobLocalUserInventory"));

        BG_ProfileData.Instance.profileName = "Ana";
        inventory.LoadInventory();
        // Going back to the first profile restores its 120 coins, so loading the second profile
        // did not overwrite the first profile's entry.
        Assert.Equal(120, inventory.coinsBalance);
    }

    private static SingleLevel Level(string levelName, SingleLevel.Worlds world)
    {
        SingleLevel level = ScriptableObject.CreateInstance<SingleLevel>();
        // The name and levelName get the same value. The saved key combines the world and the
        // name: Room01 and Room_01_01 give LevelStateRoom01Room_01_01 after the profile prefix.
        level.name = level.levelName = levelName;
        level.levelWorld = world;
        return level;
    }

    /// <summary>MainScene's level order for a profile (hub, Room_01_01, Room_02_01) with the content not loaded; its Start reads the saved states.</summary>
    private static LevelOrder BuildLevelOrder(string profile)
    {
        Host.BeginScene();
        Make<BG_ProfileData>("ProfileData").profileName = profile;
        Make<BgDayController>("BgDayController");
        Make<ReactionController>("ReactionController");
        LevelOrder order = Make<LevelOrder>("LevelOrder");
        // The three levels go into defaultLevels in play order: the hub first, then one room from
        // each of two worlds.
        order.loadFromScene = true;
        order.defaultLevels.Add(Level("Room_00_00", SingleLevel.Worlds.Room00));
        order.defaultLevels.Add(Level("Room_01_01", SingleLevel.Worlds.Room01));
        order.defaultLevels.Add(Level("Room_02_01", SingleLevel.Worlds.Room02));
        Host.EndScene();
        Host.Step();
        return order;
    }

    [Fact]
    public void AReturningProfileGetsItsSavedLevelStatesBackButAFreshProfileStartsAtTheFirstLevel()
    {
        PlayerPrefs.SetString("AnaintroShown", "introShown");
        PlayerPrefs.SetString("AnaLevelStateRoom01Room_01_01", "Completed");
        PlayerPrefs.SetString("AnaLevelStateRoom02Room_02_01", "Active");
        // Left over from an earlier profile of the same name.
        PlayerPrefs.SetString("BobLevelStateRoom02Room_02_01", "Completed");

        LevelOrder order = BuildLevelOrder("Ana");
        // The hub has no saved key but is still expected as Completed, next to the saved Completed
        // room. The saved Active room gives index 2.
        Assert.Equal(new[] { SingleLevel.LevelState.Completed, SingleLevel.LevelState.Completed, SingleLevel.LevelState.Active }, order.finalLevels.ConvertAll(l => l.levelState));
        Assert.Equal(2, order.GetActiveLevelIndex());
        // Loading also writes the hub's Completed state under the profile's own key.
        Assert.Equal("Completed", PlayerPrefs.GetString("AnaLevelStateRoom00Room_00_00"));

        Host.Reset();
        order = BuildLevelOrder("Bob");
        Assert.Equal(new[] { "Room_00_00", "Room_01_01", "Room_02_01" }, order.finalLevels.ConvertAll(l => l.levelName));
        Assert.Equal(SingleLevel.LevelState.Locked, order.finalLevels[2].levelState);
        // With no saved states, the first room after the hub is active at index 1 and the room
        // after it is Locked.
        Assert.Equal(1, order.GetActiveLevelIndex());
        // The key left over for the second profile is expected to be deleted, and the first room's
        // Active state written for that profile instead.
        Assert.False(PlayerPrefs.HasKey("BobLevelStateRoom02Room_02_01"));
        Assert.Equal("Active", PlayerPrefs.GetString("BobLevelStateRoom01Room_01_01"));
    }

    private static BG_IngameEvent Event()
    {
        BG_IngameEvent e = ScriptableObject.CreateInstance<BG_IngameEvent>();
        // There is one stage, so eventStages[0] exists for the progress checks.
        e.eventStages = new List<BG_IngameEventStage> { ScriptableObject.CreateInstance<BG_IngameEventStage>() };
        return e;
    }

    /// <summary>The profile, the day controller and the achievement and event controllers, loading their progress as the game starts.</summary>
    private static BG_EventController BuildProgress(Achievement achievement)
    {
        Host.BeginScene();
        Make<BG_ProfileData>("ProfileData").profileName = "Ana";
        Make<BgDayController>("BgDayController");
        Make<AchievementController>("AchievementController").achievements = new List<Achievement> { achievement };
        BG_EventController events = Make<BG_EventController>("EventController");
        events.allEvents = new List<BG_IngameEvent> { Event() };
        Host.EndScene();
        // One step runs the scene's start-up. LoadAchievements and LoadEvents are then called
        // directly, so the saved progress is read after it.
        Host.Step();
        AchievementController.Instance.LoadAchievements();
        events.LoadEvents();
        return events;
    }

    [Fact]
    public void AchievementAndEventProgressIsReadBackAfterARestart()
    {
        Achievement hints = ScriptableObject.CreateInstance<Achievement>();
        hints.goalType = GoalType.USE_HINT;
        // The step starts active here. The rebuild below gives a step without isActive, so an
        // active step after the restart must come from saved data.
        hints.step = new AchievementStep { goalAmount = 5, isActive = true };
        BG_EventController events = BuildProgress(hints);
        // Counts 2 of the 5 hints toward the goal.
        AchievementController.Instance.IncrementAchievement(GoalType.USE_HINT, 2);
        events.allEvents[0].isActive = true;
        events.allEvents[0].remainingDuration = 3600;
        events.allEvents[0].eventStages[0].current = 3;
        // As the energy system stores the session's end.
        PlayerPrefs.SetString("LastPlayedDateTime", DateTime.Now.ToBinary().ToString());
        Host.Quit();
        Host.Reset();
        Host.SetDataFolder(dataFolder);

        hints.step = new AchievementStep { goalAmount = 5 };
        events = BuildProgress(hints);
        Assert.Equal(2, hints.step.GetCurrentAmount());
        Assert.True(hints.step.isActive);
        Assert.True(events.allEvents[0].isActive);
        Assert.Equal(3, events.allEvents[0].eventStages[0].current);
        // The range 3590 to 3600 lets the remaining time drop by up to ten seconds between the
        // stored session end and the reload, but never grow.
        Assert.InRange(events.allEvents[0].remainingDuration, 3590, 3600);
    }

    [Fact]
    public void ResettingTheSaveDataDeletesEveryKeyTheGameWroteLocksTheLevelsAndSeedsTheStart()
    {
        UserInventory inventory = BuildGame("Ana");
        inventory.AddCoins(120);
        BgDayController days = Make<BgDayController>("BgDayController");
        LevelOrder order = Make<LevelOrder>("LevelOrder");
        // Disabled so its Start does not run. The level is added and made active by hand instead.
        order.enabled = false;
        SingleLevel level = Level("Room_01_01", SingleLevel.Worlds.Room01);
        order.defaultLevels.Add(level);
        level.SetLevelActive();
        Achievement hints = ScriptableObject.CreateInstance<Achievement>();
        hints.step = new AchievementStep { goalAmount = 5, isCompleted = true };
        // A completed step at 5 of 5 gives the reset some progress to clear.
        hints.step.SetCurrentAmount(5);
        days.achievementController = AchievementController.Instance;
        days.achievementController.achievements = new List<Achievement> { hints };
        days.eventController = BG_EventController.Instance;
        days.eventController.allEvents = new List<BG_IngameEvent> { Event() };
        days.eventController.allEvents[0].isActive = true;
        days.dayStreakController = Make<DayStreak>("DayStreak");
        // The day controller's references are set directly rather than found in the scene.
        days.userInventory = inventory;
        // A key written past the game's own PlayerPrefs class is not tracked, so it stays.
        UnityEngine.PlayerPrefs.SetString("Untracked", "x");

        days.ResetSaveData();
        // The checks run on the keys as they stand after ReloadPrefs.
        Host.ReloadPrefs();
        Assert.False(PlayerPrefs.HasKey("AnaLocalUserInventory"));
        Assert.False(PlayerPrefs.HasKey("AnaLevelStateRoom01Room_01_01"));
        Assert.True(PlayerPrefs.HasKey("Untracked"));
        Assert.Equal(SingleLevel.LevelState.Locked, level.levelState);
        // The reset is expected to seed 99999 coins, 3 hints, 1 skip, 3 time and 100 energy,
        // replacing the 120 coins added.
        Assert.Equal(new[] { 99999, 3, 1, 3, 100 }, new[] { inventory.coinsBalance, inventory.hintsBalance, inventory.skipsBalance, inventory.timeBalance, inventory.currentEnergy });
        Assert.Equal(0, hints.step.GetCurrentAmount());
        // Progress drops back to 0 with the step active and not completed, and the active event is
        // switched off.
        Assert.True(hints.step.isActive && !hints.step.isCompleted);
        Assert.False(days.eventController.allEvents[0].isActive);
    }
}
