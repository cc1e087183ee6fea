/*
 * Picks a mixer snapshot from SoundManager's static music and sound flags plus whether a dialog is
 * open, always transitioning over one second, and tells timeline listeners to mute or unmute when
 * settings change. Ad blocking saves both flags, forces them off and later restores them. The
 * static instance is set in Awake and is used by SoundManager's Start, so this Awake has to run
 * first.
 */
using UnityEngine;
using UnityEngine.Audio;

public class MixerController : MonoBehaviour
{
    public static MixerController instance;
    public AudioMixer audioMixer;
    public AudioMixerSnapshot standardSnapshot;
    public AudioMixerSnapshot musicOffSnapshot;
    public AudioMixerSnapshot soundOffSnapshot;
    public AudioMixerSnapshot allOffSnapshot;
    public AudioMixerSnapshot standardDialogSnapshot;
    public AudioMixerSnapshot musicOnDialogSnapshot;
    private bool dialogShown = false;

    bool soundStateBeforeAds;
    bool musicStateBeforeAds;

    public delegate void TimelineAudioTrackMute(bool mute);
    public static event TimelineAudioTrackMute OnTimelineAudioTrackMute;

    private void Awake()
    {
        instance = this;
    }

    public void SoundSettingsChanged()
    {
        MoveToSnapshot();
        if (SoundManager.soundOn)
        {
            OnTimelineAudioTrackMute?.Invoke(false);
        }
        else if(!SoundManager.soundOn)
        {
            OnTimelineAudioTrackMute?.Invoke(true);
        }
    }

    /// <summary>
    /// Both on gives the standard or standard-dialog snapshot, both off gives all-off, music only
    /// gives sound-off or music-on-dialog, and sound only gives music-off whether or not a dialog
    /// is shown.
    /// </summary>
    private void MoveToSnapshot()
    {
        
        if (SoundManager.musicOn && SoundManager.soundOn)
        {
            if (dialogShown)
            {
                standardDialogSnapshot.TransitionTo(1f); return;
            }
            standardSnapshot.TransitionTo(1f);
            return;
        }

        if (!SoundManager.musicOn && !SoundManager.soundOn)
        {
            allOffSnapshot.TransitionTo(1f);
            return;
        }


        if (SoundManager.musicOn)
        {
            if (dialogShown)
            {
                musicOnDialogSnapshot.TransitionTo(1f); return;
            }

            soundOffSnapshot.TransitionTo(1f);
            return;
        }

        else
            musicOffSnapshot.TransitionTo(1f);
    }



    public void DialogShown()
    {
        dialogShown = true;
        MoveToSnapshot();
    }

    public void DialogClosed()
    {
        dialogShown = false;
        MoveToSnapshot();

    }
    /// <summary>
    /// Only the static flags change, not PlayerPrefs, and the timeline event is not raised; a
    /// second call before unblocking saves the already-forced false values.
    /// </summary>
    public void BlockSoundsForAds()
    {
        soundStateBeforeAds = SoundManager.soundOn;
        musicStateBeforeAds = SoundManager.musicOn;

        SoundManager.soundOn = false;
        SoundManager.musicOn = false;
        MoveToSnapshot();
    }

    public void UnblockSoundsForAds()
    {
        SoundManager.soundOn = soundStateBeforeAds;
        SoundManager.musicOn = musicStateBeforeAds;
        MoveToSnapshot();
    }
}
