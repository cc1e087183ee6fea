/*
 * Plays the day complete gift sound on enable, when SoundManager exists.
 */
using UnityEngine;

public class BgGameCompleteDialog : MonoBehaviour
{
    void OnEnable()
    {
        if(SoundManager.instance != null)
        {
            SoundManager.instance.PlaySound(SoundItem.day_complete_gift);
        }
    }
}
