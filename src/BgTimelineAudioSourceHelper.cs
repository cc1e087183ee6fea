/*
 * While enabled, mutes or unmutes this object's AudioSource whenever MixerController raises its
 * timeline mute event, and mutes it at enable when no "SoundOn" preference is stored.
 */
using UnityEngine;

public class BgTimelineAudioSourceHelper : MonoBehaviour
{
	private void OnEnable()
    {
		MixerController.OnTimelineAudioTrackMute += MuteAudioSource;
		if(!PlayerPrefs.HasKey("SoundOn"))
        {
			MuteAudioSource(true);
		}
	}

	private void OnDisable()
	{
		MixerController.OnTimelineAudioTrackMute -= MuteAudioSource;
	}

	public void MuteAudioSource(bool mute)
    {
		if (GetComponent<AudioSource>() != null)
        {
			GetComponent<AudioSource>().mute = mute;
		}
    }
}
