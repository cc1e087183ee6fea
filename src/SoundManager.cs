/*
 * Keeps one persistent sound pool: Addressables clips found by label each get their own child
 * AudioSource, routed to the mixer group named after their SoundType and indexed by the SoundItem
 * parsed from the clip name. Play, stop and fade calls look that source up and do nothing for
 * items not loaded yet, since loading is asynchronous. Level and world changes release every
 * pooled entry of one SoundType before loading a new label set. Music and sound flags persist as
 * the presence of PlayerPrefs keys, and SetMusic and SetSound pass each change to MixerController.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.Audio;
using UnityEngine.ResourceManagement.ResourceLocations;

public class SoundManager : MonoBehaviour
{
    #region Variables

    public static SoundManager instance;
    /// <summary>
    /// One AudioSource per SoundItem; Add throws on a key already pooled, which ends the rest of
    /// that load batch.
    /// </summary>
    Dictionary<SoundItem, AudioSourceWithProperty> mySoundPool;
    public AudioMixer defaultAudioMixer;
    /// <summary>
    /// Pairs a source with the SoundType that decides which entries a level or world change
    /// releases.
    /// </summary>
    class AudioSourceWithProperty
    {
        AudioSource audioSource;
        float volumeLevel;
        SoundType type;

        public AudioSourceWithProperty(AudioSource audioSource, SoundType type = SoundType.LevelSounds, float volumeLevel = 1f)
        {
            this.audioSource = audioSource;
            this.volumeLevel = volumeLevel;
            this.type = type;
        }

        public SoundType SoundType { get => type; set => type = value; }
        public AudioSource AudioSource { get => audioSource; set => audioSource = value; }
        public float VolumeLevel { get => volumeLevel; set => volumeLevel = value; }
    }

    /// <summary>
    /// Static and shared: MixerController reads them to pick snapshots and writes them while ads
    /// are blocked.
    /// </summary>
    public static bool soundOn = true;
    public static bool musicOn = true;

    #endregion

    #region Methods
    /// <summary>
    /// Runs when Unity creates the component, before Awake; the first instance claims the singleton
    /// and any later one marks itself for destruction in Awake.
    /// </summary>
    public SoundManager()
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

    }
    /// <summary>
    /// Access if the sound is actually needed
    /// </summary>
    bool destroyThis;

    void Awake()
    {
        if (destroyThis == true)
        {
            Destroy(gameObject);
        }
        else
        {
            DontDestroyOnLoad(gameObject);

            // Only key presence is read, never the stored string; the first run writes all three
            // keys so both flags stay on, and later runs turn a flag off when its key is missing.
            if(!PlayerPrefs.HasKey("SetUpSoundFirstTime"))
            {
                PlayerPrefs.SetString("SetUpSoundFirstTime", "sss");
                PlayerPrefs.SetString("MusicOn", "sss");
                PlayerPrefs.SetString("SoundOn", "sss");
            }
            else
            {
                if (!PlayerPrefs.HasKey("MusicOn")) { musicOn = false; }
                if (!PlayerPrefs.HasKey("SoundOn")) { soundOn = false; }
            }
         
            //Frequently used sounds
            mySoundPool = new Dictionary<SoundItem, AudioSourceWithProperty>();

            // UI sounds and music are loaded at startup as two separate single-label queries, and
            // each coroutine keeps its own list.
            List<string> labels = new List<string>();
            labels.Add("UISounds");
            StartCoroutine(LoadSoundsCoroutine(labels));

            labels = new List<string>();
            labels.Add("Music");
            StartCoroutine(LoadSoundsCoroutine(labels));

        }
    }

    void Start()
    {
        MixerController.instance.SoundSettingsChanged();
    }

    /// <summary>
    /// ToList copies the entries because removing from the dictionary while enumerating it would
    /// throw; the new set is clips tagged both levelName and FXSounds, stored as LevelSounds unless
    /// levelName is itself Music or UISounds.
    /// </summary>
    public void LoadSoundsForLevel(string levelName)
    {
        foreach (var item in mySoundPool.ToList())
        {
            if (item.Value.SoundType == SoundType.LevelSounds)
            {
                Addressables.Release(item.Value.AudioSource.clip);
                Destroy(item.Value.AudioSource.gameObject);
                mySoundPool.Remove(item.Key);
            }
        }

        List<string> labels = new List<string>();
        labels.Add(levelName);
        labels.Add("FXSounds");
        StartCoroutine(LoadSoundsCoroutine(labels));
    }

    /// <summary>
    /// This also releases the music loaded at startup under the Music label alone, then loads clips
    /// tagged with both the world label and Music.
    /// </summary>
    public void LoadMusicForWorld(string singleLevelLevelWorld)
    {
        foreach (var item in mySoundPool.ToList())
        {
            if (item.Value.SoundType == SoundType.Music)
            {
                Addressables.Release(item.Value.AudioSource.clip);
                Destroy(item.Value.AudioSource.gameObject);
                mySoundPool.Remove(item.Key);
            }
        }

        List<string> labels = new List<string>();
        labels.Add($"{singleLevelLevelWorld}");
        labels.Add("Music");
        StartCoroutine(LoadSoundsCoroutine(labels));
    }


    /// <summary>
    /// Waits 0.1 s, then starts LoadSounds without awaiting it, so the coroutine ends at once while
    /// loading continues on its own.
    /// </summary>
    IEnumerator LoadSoundsCoroutine(List<string> labels)
    {
        yield return new WaitForSeconds(.1f);
        LoadSounds(labels);
    }

    async Task LoadSounds(List<string> labels)
    {
        // Intersection keeps only locations carrying every label: for Forest and Music, a clip
        // tagged only Music is skipped.
        var soundLocations = await Addressables.LoadResourceLocationsAsync(labels.ToArray(), Addressables.MergeMode.Intersection).Task;

        // Music takes priority over UISounds, and any other label set counts as LevelSounds; the
        // type's name also selects the mixer group.
        SoundType type = SoundType.LevelSounds;
        if (labels.Contains("Music"))
        {
            type = SoundType.Music;
        }
        else if (labels.Contains("UISounds"))
        {
            type = SoundType.UISounds;
        }

        foreach (IResourceLocation location in soundLocations)
        {
            AudioClip clip = await Addressables.LoadAssetAsync<AudioClip>(location).Task;

            if (clip != null)
            {
                GameObject GO = new GameObject();
                GO.AddComponent<AudioSource>();
                GO.GetComponent<AudioSource>().clip = clip;
                GO.GetComponent<AudioSource>().playOnAwake = false;
                // Uses the first group whose name matches the SoundType name, such as Music;
                // indexing throws when no group matches.
                GO.GetComponent<AudioSource>().outputAudioMixerGroup = defaultAudioMixer.FindMatchingGroups(type.ToString())[0];
                GO.name = clip.name;
                GO.transform.parent = transform;

                SoundItem item;
                // The clip name must match a SoundItem name exactly, and this overload is
                // case-sensitive; the bool result is ignored, so an unparsable name is stored
                // under default(SoundItem).
                Enum.TryParse(clip.name, out item);
                AudioSourceWithProperty clipLoaded = new AudioSourceWithProperty(GO.GetComponent<AudioSource>(), type);
                mySoundPool.Add(item, clipLoaded);

            }

        }
    }



    public AudioSource GetSoundFromID(SoundItem soundId)
    {
        if (mySoundPool.ContainsKey(soundId))
            return mySoundPool[soundId].AudioSource;
        else
            return null;
    }


    /// <summary>
    /// On writes the key and off deletes it, matching how Awake reads it back; the mixer is
    /// refreshed either way.
    /// </summary>
    public void SetMusic(bool isOn)
    {
        musicOn = isOn;
        if (isOn)
        {
            PlayerPrefs.SetString("MusicOn", "sss");
        }
        else
        {
            PlayerPrefs.DeleteKey("MusicOn");
        }
        MixerController.instance.SoundSettingsChanged();
    }

    public void SetSound(bool isOn)
    {
        soundOn = isOn;
        if (isOn)
        {
            PlayerPrefs.SetString("SoundOn", "sss");
        }
        else
        {
            PlayerPrefs.DeleteKey("SoundOn");
        }
        MixerController.instance.SoundSettingsChanged();
    }

    /// <summary>
    /// Tries every SoundItem value, and items not pooled are skipped inside StopSound, so music and
    /// UI sounds stop too.
    /// </summary>
    public void StopAllSounds()
    {
        foreach (SoundItem item in Enum.GetValues(typeof(SoundItem)).Cast<SoundItem>())
        {
            StopSound(item);
        }
    }

    IEnumerator StopSoundAfter(SoundItem soundId,float delay)
    {
        yield return new WaitForSeconds(delay);
        StopSound(soundId);
    }

    public void StopSound(SoundItem soundId)
    {
        // mySoundPool is created only in the kept instance's Awake, so calls before that return
        // quietly.
        if (mySoundPool == null)
        {
            return;
        }

        if (mySoundPool.ContainsKey(soundId))
        {
            mySoundPool[soundId].AudioSource.Stop();
        }
    }

    /// <summary>
    /// Leaves the source's loop flag as it was, unlike the overload below.
    /// </summary>
    public void FadeInSound(SoundItem soundId, float fadeLength, float volume = 1f)
    {
        if (mySoundPool == null)
        {
            return;
        }

        if (mySoundPool.ContainsKey(soundId))
        {
            AudioSource audio = mySoundPool[soundId].AudioSource;
            // StartCoroutine runs the fade up to its first yield right away, so the volume is
            // already 0 when Play starts.
            StartCoroutine(FadeInInTime(audio, fadeLength,volume));
            audio.Play();
        }
    }

    public void FadeInSound(SoundItem soundId, float fadeLength, bool loop, float volume = 1f)
    {
        if (mySoundPool == null)
        {
            return;
        }

        if (mySoundPool.ContainsKey(soundId))
        {
            AudioSource audio = mySoundPool[soundId].AudioSource;
            audio.loop = loop;
            StartCoroutine(FadeInInTime(audio, fadeLength,volume));
            audio.Play();
        }
    }

    /// <summary>
    /// Linear ramp updated once per frame: volume 0.8 over 2 s is 0.4 at 1 s; with a fadeLength of
    /// 0 or less the loop is skipped and the final volume is set at once.
    /// </summary>
    private IEnumerator FadeInInTime(AudioSource soundSource, float fadeLength,float volume)
    {
        float startVolume = 0f;
        soundSource.volume = startVolume;
        float currentTime = 0;



        while (currentTime < fadeLength)
        {
            soundSource.volume = volume * (currentTime / fadeLength);
            currentTime += Time.deltaTime;
            yield return null;
        }

        soundSource.volume = volume;
    }

    public void FadeOutSound(SoundItem soundId, float fadeLength)
    {
        if (mySoundPool == null)
        {
            return;
        }

        if (mySoundPool.ContainsKey(soundId))
        {
            AudioSource audio = mySoundPool[soundId].AudioSource;
            StartCoroutine(FadeOutInTime(audio, fadeLength));
        }
    }

    /// <summary>
    /// Fades linearly from the current volume to 0, stops, then restores the starting volume so
    /// later plays that set no volume reuse it: 0.6 over 3 s is 0.3 at 1.5 s.
    /// </summary>
    private IEnumerator FadeOutInTime(AudioSource soundSource, float fadeLength)
    {
        float startVolume = soundSource.volume;

        float currentTime = 0;

        while (currentTime < fadeLength)
        {
            float lerp = 1 - currentTime / fadeLength;
            soundSource.volume = startVolume * lerp;
            currentTime += Time.deltaTime;
            yield return null;
        }
        soundSource.Stop();
        soundSource.volume = startVolume;
    }

    public void FadeOutSoundAfter(SoundItem soundId, float fadeLength, float delay)
    {
        if (mySoundPool == null)
        {
            return;
        }

        if (mySoundPool.ContainsKey(soundId))
        {
            AudioSource audio = mySoundPool[soundId].AudioSource;
            StartCoroutine(FadeOutInTimeAfter(audio, fadeLength, delay));
        }
    }

    private IEnumerator FadeOutInTimeAfter(AudioSource soundSource, float fadeLength, float delay)
    {
        yield return new WaitForSeconds(delay);
        float startVolume = soundSource.volume;
        soundSource.volume = 1f;
        float currentTime = 0;

        while (currentTime < fadeLength)
        {
            float lerp = 1 - currentTime / fadeLength;
            soundSource.volume = startVolume * lerp;
            currentTime += Time.deltaTime;
            yield return null;
        }
        soundSource.Stop();
        soundSource.volume = startVolume;
    }


    /// <summary>
    /// Plays with whatever loop and volume the source was last given.
    /// </summary>
    public void PlaySound(SoundItem soundId)
    {
        if (mySoundPool == null)
        {
            return;
        }

        if (mySoundPool.ContainsKey(soundId))
        {
            mySoundPool[soundId].AudioSource.Play();
        }
    }

    /// <summary>
    /// Order matters: optionally stop everything, start the sound (fade-in or plain), then schedule
    /// its end. That end is a fade-out after fadeOutSoundAfter seconds, or a hard stop after
    /// disableSoundAfter when that is above 0; with neither, the sound runs until the clip ends, or
    /// forever when looping.
    /// </summary>
    public void PlayReactionSound(ReactionObject.ReactionEvent reactionEvent)
    {
        if(reactionEvent.stopOtherSounds)
        {
            StopAllSounds();
        }

        if (reactionEvent.fadeInSound)
        {
            FadeInSound(reactionEvent.soundItem, reactionEvent.fadeInSoundLength, reactionEvent.loopSound, reactionEvent.soundVolume);
        }
        else
        {
            PlaySound(reactionEvent.soundItem, reactionEvent.loopSound, reactionEvent.soundVolume);
        }

        if(reactionEvent.fadeOutSound)
        {
            FadeOutSoundAfter(reactionEvent.soundItem, reactionEvent.fadeOutSoundLength,reactionEvent.fadeOutSoundAfter);
        }
        else if(reactionEvent.disableSoundAfter>0f)
        {
            StartCoroutine(StopSoundAfter(reactionEvent.soundItem,reactionEvent.disableSoundAfter));
        }
    }

    public void StopReactionSound(ReactionObject.ReactionEvent reactionEvent)
    {
        if(reactionEvent.fadeOutSound)
        {
            FadeOutSound(reactionEvent.soundItem, reactionEvent.fadeOutSoundLength);
        }
        else
        {
            StopSound(reactionEvent.soundItem);

        }
    }

    public void PlaySound(SoundItem soundId, bool isLoop, float volume = 1f)
    {
        if (mySoundPool == null)
        {
            return;
        }
        if (mySoundPool.ContainsKey(soundId))
        {
            var audio = mySoundPool[soundId].AudioSource;
            // Loop and volume are stored on the shared source, so they carry over to later
            // PlaySound(SoundItem) calls; Play on a playing source restarts it.
            audio.loop = isLoop;
            audio.volume = volume;
            audio.Play();
        }
    }

    /// <summary>
    /// Clip length in seconds, or 0 when the pool is missing or the item is not loaded.
    /// </summary>
    public float GetSoundLength(SoundItem soundId)
    {
        if (mySoundPool == null)
        {
            return 0f;
        }
        if (mySoundPool.ContainsKey(soundId))
        {
            return mySoundPool[soundId].AudioSource.clip.length;
        }
        return 0f;
    }

    /// <summary>
    /// Goes straight to a named snapshot, bypassing MixerController, so its next snapshot choice
    /// replaces this one.
    /// </summary>
    public void FadeOutMusic()
    {
        defaultAudioMixer.FindSnapshot("SoundOnMusicOff").TransitionTo(1f);
    }

    public void FadeInMusic()
    {
        defaultAudioMixer.FindSnapshot("DefaultAllOn").TransitionTo(1f);
    }

    public enum SoundType
    {
        Music,
        LevelSounds,
        UISounds
    }
    #endregion
}
