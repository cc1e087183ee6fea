/*
 * Logs a message, then asks the shared misclick controller to block misclicks temporarily.
 */
using UnityEngine;

public class BgMisclickHelper : MonoBehaviour
{
    public void TempMisclickBlock()
    {
        Debug.Log("Misclick block trigger");
        BgMisclickController.instance.TemporaryBlockMisclick();
    }
}
