/*
 * Singleton exposing gameCompleteDialogFinished, which starts false and is set true by
 * CloseDialog.
 */
using UnityEngine;

public class BgGameCompletedDialog : MonoBehaviour
{
    public static BgGameCompletedDialog Instance;
    public bool gameCompleteDialogFinished = false;

    void Awake()
    {
        Instance = this;
    }

    public void CloseDialog()
    {
        gameCompleteDialogFinished = true;
    }
}
