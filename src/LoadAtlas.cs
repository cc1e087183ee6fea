/*
 * Loads late-bound sprite atlases through Addressables: whenever Unity requests an atlas, its name
 * is used as the address and the loaded atlas is passed to Unity's callback.
 */
using UnityEngine;
using UnityEngine.U2D;
public class LoadAtlas : MonoBehaviour
{
    private void Start()
    {
        // Only requests raised after Start are handled.
        UnityEngine.U2D.SpriteAtlasManager.atlasRequested += LoadAtlasRequestFromUnityEngine;
    }
    private void LoadAtlasRequestFromUnityEngine(string nameOfAtlas, System.Action<SpriteAtlas> callback)
    {
        Debug.LogError("nameOfAtlas: " + nameOfAtlas);

        UnityEngine.AddressableAssets.Addressables.LoadAssetAsync<SpriteAtlas>(nameOfAtlas).Completed += (handle) =>
        {
            // On failure the callback is never called, so that atlas stays unbound.
            if (handle.Status == UnityEngine.ResourceManagement.AsyncOperations.AsyncOperationStatus.Failed)
            {
                Debug.LogError("LoadAtlasRequestFromUnityEngine: failed - " + nameOfAtlas);
            }
            else if (handle.Status == UnityEngine.ResourceManagement.AsyncOperations.AsyncOperationStatus.Succeeded)
            {
                Debug.LogError("LoadAtlasRequestFromUnityEngine: Succeeded");
                callback(handle.Result as SpriteAtlas);
            }
        };
    }
}
