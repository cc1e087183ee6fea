/*
 * Pairs a profile string with the text label that displays its name.
 */
using TMPro;
using UnityEngine;

public class BgProfileElement : MonoBehaviour
{
    public string profile;
    public TextMeshProUGUI profileName;
}
