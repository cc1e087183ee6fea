/*
 * Closes the application through Application.Quit when ApplicationQuit is called.
 */
using UnityEngine;

public class BgQuitDialog : MonoBehaviour
{
    public void ApplicationQuit()
    {
        Application.Quit();
    }
}
