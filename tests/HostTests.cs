// The start (host/): scene 0 is loaded as the program loads it, the player clicks play, and MainScene generates
// the level order and loads the hub level. host/Scenes.cs is compiled into this project.
using GameHost;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityStandIn;
using Xunit;

public class HostTests : GameTest
{
    [Fact]
    public void PlayButtonEntersMainSceneAndLoadsTheHub()
    {
        Scenes.Register();
        SceneManager.LoadScene(0);
        Host.Run(1f);
        Assert.Equal("Ana", BG_ProfileData.Instance.profileName);

        Scenes.Click(GameObject.Find("PlayButton"));
        Host.Run(5f);

        Assert.Equal(Scenes.MainScene, SceneManager.GetActiveScene().name);
        Assert.Equal(new[] { "Room_00_00", "Room_01_01" }, LevelOrder.instance.finalLevels.ConvertAll(l => l.levelName));
        Assert.Equal(SingleLevel.LevelState.Active, LevelOrder.instance.finalLevels[1].levelState);
        Assert.Same(BgLevelChoseMainHub.instance.mainHubLevel, LevelManager.instance.singleLevel);
        Assert.True(LevelManager.instance.loadingDone);
        Assert.Equal("Room_00_00(Clone)", LevelManager.instance.holders[0].transform.GetChild(0).name);
        Assert.Contains(DialogIDs.MainMenu, UIManager.instance.currentlyOpenDialogs);
        Assert.Equal("Active", PlayerPrefs.GetString("AnaLevelStateRoom01Room_01_01"));
    }
}
