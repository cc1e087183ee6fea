/*
 * Singleton holder for the level label text; a second copy destroys only its own component, not
 * its GameObject.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class BgLevelLabel : MonoBehaviour
{
    public static BgLevelLabel instance;
    public TextMeshProUGUI label;

    void Awake()
    {
        if (instance != null && this != instance)
        {
            Destroy(this);
            return;
        }

        instance = this; 
    }
}
