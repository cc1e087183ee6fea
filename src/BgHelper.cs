/*
 * Gives inspector events simple hooks: logging with a BG: prefix (the Log variant is also colored
 * through rich text), and adding or removing objects through the AssetBar singleton.
 */
using Interfaces.Interactable;
using UnityEngine;

public class BgHelper : MonoBehaviour
{
    public void BgLog(string msg)
    {
        msg = "BG: " + msg;
        Debug.Log("<color=fuchsia>" + msg + "</color>");
    }

    public void BgError(string msg)
    {
        Debug.LogError("BG: " + msg);
    }

    public void BgWarning(string msg)
    {
        Debug.LogWarning("BG: " + msg);
    }

    public void AddToAssetbar(InteractableObject obj)
    {
        AssetBar.instance.MoveToAssetbar(obj);
    }

    public void RemoveFromAssetbar(GameObject obj)
    {
        AssetBar.instance.RemoveAsset(obj);
    }

    public void ChangeAssetbarImage(InteractableObject obj)
    {
    }
}
