/*
 * Plays one Inspector-chosen SoundItem once, non-looping at full volume, through SoundManager, or
 * logs an error when no manager exists.
 */
using UnityEngine;

public class SoudManagerHelper : MonoBehaviour
{
    public SoundItem itemToPlay;

    public void PlaySound()
    {
        if (SoundManager.instance == null)
        {
            Debug.LogError("SoundManager missing");
            return;
        }
        Debug.Log("Playing coins sound");
        SoundManager.instance.PlaySound(itemToPlay, false);
    }
}
