/*
 * Picks and plays background music. The clip pool is every SoundItem value whose name contains
 * "musicclip", in enum order; a random index differing from the one saved in PlayerPrefs is chosen
 * and saved, and once UIManager allows music the other music clips stop and the chosen one fades
 * in. The first map track and countryside ambience start through a separate path behind the same
 * wait.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class RandomMusicController : MonoBehaviour
{
    /// <summary>
    /// Set in Awake, so the last instance to wake is the one kept.
    /// </summary>
    public static RandomMusicController instance;

    [SerializeField] [Range(0f, 1f)] private float musicVolume;
    List<SoundItem> soundClips = new List<SoundItem>();
    public List<SoundItem> musicClips = new List<SoundItem>();

    private int lastClipIndex;
    private int nextClipIndex;
    private bool canPlay;

    [ReadOnly] public SoundItem activeSoundItem;

    private void Awake()
    {
        instance = this;
    }

    /// <summary>
    /// Keeps the inspector list in step with the enum while editing.
    /// </summary>
    private void OnValidate()
    {
        GenerateMusicList();
    }

    public void PlayRandomMusicClip()
    {
        // canPlay is cleared and then set again by DetermineNextClipIndex before the coroutine
        // starts, so the coroutine's wait passes.
        canPlay = false;
        GenerateMusicList();
        DetermineNextClipIndex();
        StartCoroutine(PlayRandomMusicClipCO());
    }

    private void GenerateMusicList()
    {
        soundClips = System.Enum.GetValues(typeof(SoundItem)).Cast<SoundItem>().ToList();
        musicClips.Clear();

        for (int i = 0; i < soundClips.Count; i++)
        {
            if (soundClips[i].ToString().Contains("musicclip") && !musicClips.Contains(soundClips[i]))
                musicClips.Add(soundClips[i]);
        }
    }

    private void DetermineNextClipIndex()
    {
        if (PlayerPrefs.HasKey("lastClipIndex"))
            lastClipIndex = PlayerPrefs.GetInt("lastClipIndex");
        else
            lastClipIndex = -1;
        
        // Chooses a clip different from the one saved last time. If there is only one clip, it
        // is played again.
        nextClipIndex = Random.Range(0, musicClips.Count);

        // With three clips and a saved index of 1, a roll of 1 is redrawn until it gives 0 or 2.
        if (nextClipIndex == lastClipIndex && musicClips.Count > 1)
        {
            while (nextClipIndex == lastClipIndex)
                nextClipIndex = Random.Range(0, musicClips.Count);
        }

        canPlay = true;
    }

    private IEnumerator PlayRandomMusicClipCO()
    {
        yield return new WaitUntil(() => canPlay);
        canPlay = false;

        // The saved value is a list position, so it names the same clip only while the enum order
        // stays the same.
        lastClipIndex = nextClipIndex;
        PlayerPrefs.SetInt("lastClipIndex", lastClipIndex);
        StartCoroutine(LatePlayStartingMusic());
    }

    private IEnumerator LatePlayStartingMusic()
    {
        yield return new WaitUntil(() => UIManager.instance.canPlayMusic);
        foreach (var clip in musicClips)
        {
            SoundManager.instance.StopSound(clip);
        }

        activeSoundItem = musicClips[nextClipIndex];
        SoundManager.instance.FadeInSound(musicClips[nextClipIndex], musicVolume, true, 1f);
    }

    public void PlayFirstMapMusic()
    {
        StartCoroutine(LatePlayMapMusic());
    }

    private IEnumerator LatePlayMapMusic()
    {
        yield return new WaitUntil(() => UIManager.instance.canPlayMusic);
        SoundManager.instance.FadeInSound(SoundItem.bg_cq_map_01, musicVolume, true, 1f);
        SoundManager.instance.FadeInSound(SoundItem.ambience_countryside, 1f, true, 1f);
    }
}
