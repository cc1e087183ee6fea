/*
 * Gives the reset-progress dialog a ResetProgress method that can be bound to a button.
 */
using UnityEngine;
using UnityEngine.UI;

public class BgResetProgressDialog : MonoBehaviour
{
    public void ResetProgress()
    {
    }

}
