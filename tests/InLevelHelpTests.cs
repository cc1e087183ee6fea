// Group 7: in-level help (hints, skips, time, misclicks).
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Audio;
using UnityStandIn;
using Xunit;

public class InLevelHelpTests : GameTest
{
    private BG_GameplayTimer timer;
    private TextMeshProUGUI text;
    private readonly List<DialogIDs> shown = new List<DialogIDs>();
    private readonly List<DialogIDs> closed = new List<DialogIDs>();

    /// <summary>
    /// MainScene's level timer with its text, the sound manager holding the 0.3 s tick clip, and the managers the timer
    /// calls; the level load then ends (LevelManager.onLoadFinish), which starts the countdown from the level's value.
    /// </summary>
    private void StartLevelTimer(int seconds, int timeNotification)
    {
        Host.RegisterAddressable("tick", AudioClip.Create("time_runnung_out_notification_tick", 3000, 1, 10000, false), "UISounds");
        Host.BeginScene();
        Make<LevelManager>("LevelManager");
        // Only its level list is read (no level done: index 0); its Start loads levels, which is not this route.
        Make<LevelOrder>("LevelOrder").enabled = false;
        // The timer only sends dialog requests; the queue behind them (Start: profile and intro) is not this route.
        Make<UIManager>("UIManager").enabled = false;
        AudioMixer mixer = Host.CreateAudioMixer("Mixer", new[] { "Standard" }, new[] { "UISounds", "Music" });
        Make<SoundManager>("SoundManager").defaultAudioMixer = mixer;
        Make<MixerController>("MixerController").standardSnapshot = mixer.FindSnapshot("Standard");
        text = new GameObject("TimerText", typeof(RectTransform)).AddComponent<TextMeshProUGUI>();
        timer = Make<BG_GameplayTimer>("GameplayTimer");
        timer.timerText = text;
        timer.timerStartingValues = new List<int> { seconds };
        timer.timeNotification = timeNotification;
        timer.timeAddAmmount = 30;
        timer.scaleToValue = 1.5f;
        timer.scaleSpeed = 0.5f;
        Host.EndScene();
        UIManager.instance.showDialog.AddListener(shown.Add);
        UIManager.instance.closeDialog.AddListener(closed.Add);
        Host.Run(0.2f);
        LevelManager.instance.onLoadFinish.Invoke();
    }

    private static bool TickPlaying => SoundManager.instance.GetSoundFromID(SoundItem.time_runnung_out_notification_tick).isPlaying;

    [Fact]
    public void TheCountdownShowsInTheTextWarnsAndTicksUnderTheLimitAndStoppingRestoresTheText()
    {
        StartLevelTimer(8, 5);
        Assert.Equal("00:08", text.text);

        // 2 s before the countdown starts, then 2.9 s off: 5.1 left.
        Host.Run(4.9f);
        Assert.Equal("00:05", text.text);
        Assert.Equal(Vector3.one, text.transform.localScale);
        Assert.Equal(Color.white, text.color);

        // 0.3 s under the limit: the pulse is under way, its first step not done yet.
        Host.Run(0.4f);
        Assert.Equal("00:04", text.text);
        Assert.True(text.transform.localScale.x > 1.2f);
        Assert.True(text.color.g < 0.7f && text.color.r == 1f);
        Assert.False(TickPlaying);

        // Each yoyo step ends at 0.5 s; every other one ticks, from the first.
        Host.Run(0.4f);
        Assert.True(TickPlaying);
        Host.Run(0.5f);
        Assert.False(TickPlaying);
        Host.Run(0.5f);
        Assert.True(TickPlaying);

        // Leaving the app stops the timer (StopTimer).
        Host.SendApplicationPause(true);
        Assert.False(TickPlaying);
        Assert.Equal(Vector3.one, text.transform.localScale);
        Assert.Equal(Color.white, text.color);
        Host.Run(1.5f);
        Assert.Equal("00:03", text.text);
        Assert.Equal(Vector3.one, text.transform.localScale);
        Assert.False(TickPlaying);
    }

    [Fact]
    public void RunningOutOpensTheTimeOutDialogInsteadOfTheGameplayMenu()
    {
        StartLevelTimer(1, 0);

        Host.Run(2.9f);
        Assert.Equal("00:00", text.text);
        Assert.Empty(shown);

        Host.Run(0.2f);
        Assert.Equal(new[] { DialogIDs.TimeOutDialog }, shown);
        Assert.Equal(new[] { DialogIDs.GamePlayMenu }, closed);
    }

    [Fact]
    public void AddingTimeUnderTheLimitEndsTheWarning()
    {
        StartLevelTimer(6, 5);
        Host.Run(3.5f);
        Assert.True(text.transform.localScale.x > 1f);

        // The debug key adds time as the time-out dialog's button does.
        Host.KeyDown(KeyCode.T);
        Host.Step();
        Host.KeyUp(KeyCode.T);
        Host.Run(0.6f);
        Assert.Equal("00:33", text.text);
        Assert.Equal(Vector3.one, text.transform.localScale);
        Assert.Equal(Color.white, text.color);
    }
}
