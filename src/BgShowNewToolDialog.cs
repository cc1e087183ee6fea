/*
 * Opens the new-tool dialog through UIManager 0.3 seconds after ShowNewToolDialog is called,
 * unless this object is deactivated first.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BgShowNewToolDialog : MonoBehaviour
{
    public void ShowNewToolDialog()
    {
        StartCoroutine(ShowNewToolDialogCoroutine());
    }

    IEnumerator ShowNewToolDialogCoroutine()
    {
        yield return new WaitForSeconds(0.3f);
        UIManager.instance.showDialog.Invoke(DialogIDs.NewToolDialog);
    }
}
