/*
 * Keeps one persistent holder of the selected profile's name and difficulty across scene loads; a
 * later copy destroys its own GameObject in Awake.
 */
using UnityEngine;

public class BG_ProfileData : MonoBehaviour
{
    public static BG_ProfileData Instance;

    public string profileName;

    public Difficulty difficulty;

    public bool skipSplashScreen;

    private void Awake()
    {
        if (Instance != null && Instance != this)
        {
            Object.Destroy(base.gameObject);
        }
        else
        {
            Instance = this;
        }

        Object.DontDestroyOnLoad(base.gameObject);
    }
}
