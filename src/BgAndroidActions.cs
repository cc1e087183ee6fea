/*
 * Component holding one public flag that marks its object as an Android action.
 */
using UnityEngine;

public class BgAndroidActions : MonoBehaviour
{
    public bool isAndroidAction = true;
}
