/*
 * Restores a cutscene object's visibility from PlayerPrefs, keyed by the object's name. On enable
 * the object stays active only if the key holds 1; with no key or a 0 stored, it turns itself off.
 * SaveDisabledState stores 0.
 */
using UnityEngine;

public class BgCutsceneSaveElement : MonoBehaviour
{
    bool state;
    
    void OnEnable()
    {
        if (PlayerPrefs.HasKey(gameObject.name))
        {
            state = GetBool(gameObject.name);
        }
        
        if (state)
        {
            gameObject.SetActive(true);
        }
        else
        {
            gameObject.SetActive(false);
        }
    }
    
    public void SaveDisabledState()
    {
        SetBool(gameObject.name, false);
    }

    static void SetBool(string key, bool state)
    {
        PlayerPrefs.SetInt(key, state ? 1 : 0);
    }

    static bool GetBool(string key)
    {
        if (PlayerPrefs.GetInt(key) == 1)
        {
            return true;
        }

        return false;
    }
}
