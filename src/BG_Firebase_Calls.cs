/*
 * Resets a hint counter and a stored hint name each time the component is enabled.
 */
using UnityEngine;
using UnityEngine.UI;

public class BG_Firebase_Calls : MonoBehaviour
{

    int numberOfHints;
    string tempHintedObject;

    private void OnEnable()
    {
        numberOfHints = 0;
        tempHintedObject = "";
    }
}
