/*
 * Activates one of four tool objects according to the current level's name and plays the win sound
 * over faded music. FinishLevel raises the static OnLevelFinish event.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class NewToolsDialog : MonoBehaviour
{
    

    public GameObject sprayCloth, vacuum, airfreshener, leafblower;


    public delegate void LevelFinish();
    public static event LevelFinish OnLevelFinish;
    void OnEnable()
    {
        // The checks use name, not levelName, and are independent of each other. A name that
        // matches none leaves all four objects as they were; if several match, the last matching
        // block decides. Example: "Mg_03_x" activates only vacuum.
        if (LevelManager.instance.singleLevel.name.Contains("Mg_01") == true)
        {
            vacuum.SetActive(false);
            airfreshener.SetActive(false);
            leafblower.SetActive(false);
            sprayCloth.SetActive(true);
        }
        
        if (LevelManager.instance.singleLevel.name.Contains("Mg_02") == true)
        {
            vacuum.SetActive(false);
            airfreshener.SetActive(false);
            sprayCloth.SetActive(false);
            leafblower.SetActive(true);
        }
        
        if (LevelManager.instance.singleLevel.name.Contains("Mg_03") == true)
        {
            airfreshener.SetActive(false);
            sprayCloth.SetActive(false);
            leafblower.SetActive(false);
            vacuum.SetActive(true);
        }
        
        if (LevelManager.instance.singleLevel.name.Contains("Mg_04") == true)
        {
            sprayCloth.SetActive(false);
            vacuum.SetActive(false);
            leafblower.SetActive(false);
            airfreshener.SetActive(true);
        }

        StartCoroutine(NewToolScreenSfx());
    }

    IEnumerator NewToolScreenSfx()
    {
        // Waits 0.01 s, then fades the gameplay music over 1 s and plays the win sound;
        // SoundManager and RandomMusicController must exist.
        yield return new WaitForSeconds(.01f);
        SoundManager.instance.FadeOutSound(RandomMusicController.instance.activeSoundItem, 1f);
        SoundManager.instance.PlaySound(SoundItem.level_win_congrats);
    }
    public void FinishLevel()
    {
        OnLevelFinish?.Invoke();
    }
}
