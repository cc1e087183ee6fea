/*
 * Hooks that return to scene 0, play the regular button sound, or stop all sounds.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class DemoScreenHelper : MonoBehaviour
{
    public void ReturnHome()
    {
        // Resets cutscene, dialogue and level state and sets skipSplashScreen before loading build
        // index 0.
        BgDayController.instance.ResetCutscenesAndDialogues();
        BgDayController.instance.ResetAllLevels();
        BG_ProfileData.Instance.skipSplashScreen = true;
        SceneManager.LoadScene(0);
    }

    public void CloseButtonSound()
    {
        SoundManager.instance.PlaySound(SoundItem.ButtonRegular);
    }

    public void StopAllSounds()
    {
        SoundManager.instance.StopAllSounds();
    }

}
