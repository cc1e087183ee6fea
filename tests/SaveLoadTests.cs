// Group 19: save/load and reset.
using Economy;
using Economy.Inventory;
using Firebase;
using UnityEngine;
using UnityStandIn;
using Xunit;

public class SaveLoadTests : GameTest
{
    /// <summary>What the inventory load at start needs: the profile, the economy with a fresh inventory asset, achievements and the loader.</summary>
    private static UserInventory BuildGame(string profile)
    {
        Host.BeginScene();
        Make<BG_ProfileData>("ProfileData").profileName = profile;
        EconomyManager economy = Make<EconomyManager>("EconomyManager");
        economy.inventory = ScriptableObject.CreateInstance<UserInventory>();
        Make<AchievementController>("AchievementController");
        Make<FirebaseCustomController>("FirebaseCustomController");
        Host.EndScene();
        Host.Step();
        return economy.inventory;
    }

    [Fact]
    public void SavedCoinsAreReadBackForTheProfileAfterARestart()
    {
        BuildGame("Ana").AddCoins(120);
        Assert.Contains("\"coinsBalance\":120", PlayerPrefs.GetString("AnaLocalUserInventory"));

        Host.Quit();
        Host.Reset();
        Host.SetDataFolder(dataFolder);
        Assert.Equal(120, BuildGame("Ana").coinsBalance);
    }

    [Fact]
    public void AProfileWithoutSavedDataStartsWithNoCoinsAndGetsItsOwnEntry()
    {
        UserInventory inventory = BuildGame("Ana");
        inventory.AddCoins(120);
        inventory.AddHints(2);

        BG_ProfileData.Instance.profileName = "Bob";
        inventory.LoadInventory();
        Assert.Equal(0, inventory.coinsBalance);
        Assert.Equal(5, inventory.hintsBalance);
        Assert.Contains("\"coinsBalance\":0", PlayerPrefs.GetString("BobLocalUserInventory"));

        BG_ProfileData.Instance.profileName = "Ana";
        inventory.LoadInventory();
        Assert.Equal(120, inventory.coinsBalance);
    }
}
