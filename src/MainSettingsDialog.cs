/*
 * Settings screen handlers. ToggleSound and ToggleMusic flip SoundManager's static flags, OpenURL
 * passes a link to the platform, and enabling the screen picks the on or off icons. It writes
 * spinWheel 0 while open and 1 when closed.
 */
using UnityEngine;

public class MainSettingsDialog : MonoBehaviour
{
    public GameObject soundOn,soundOff, musicOn, musicOff;
	

    public void ToggleSound()
    {
		SoundManager.instance.SetSound(!SoundManager.soundOn);
    }

    public void ToggleMusic()
    {
        SoundManager.instance.SetMusic(!SoundManager.musicOn);
    }

    public void Credits()
    {

    }
    public void RateGame()
    {

    }

    public void SaveProgress()
    {

    }

    public void LoadProgress()
    {

    }
    public void OpenURL(string url)
    {
        Application.OpenURL(url);
    }
    void OnEnable()
    {
        PlayerPrefs.SetInt("spinWheel", 0);

        // The icons follow whether the SoundOn and MusicOn keys exist, not their stored values,
        // and are set only on enable.
        if (PlayerPrefs.HasKey("SoundOn"))
        {
            soundOn.SetActive(true);
            soundOff.SetActive(false);
        }
        else
        {
            soundOn.SetActive(false);
            soundOff.SetActive(true);
        }

        if (PlayerPrefs.HasKey("MusicOn"))
        {
            musicOn.SetActive(true);
            musicOff.SetActive(false);
        }
        else
        {
            musicOn.SetActive(false);
            musicOff.SetActive(true);
        }

    }

    void OnDisable()
    {

        PlayerPrefs.SetInt("spinWheel", 1);
    }
}
