/*
 * Loads every PlayableAsset from a local asset bundle at startup into allPlayableAssets. It then
 * unloads the bundle with false so the loaded assets stay usable.
 */
using UnityEngine;
using UnityEngine.Playables;

public class BundleWebLoader : MonoBehaviour
{
    public static BundleWebLoader instance;

    public string bundleUrl = $"Assets/StreamingAssets/myAssetBundle";
    public PlayableAsset[] allPlayableAssets;

    private void Awake()
    {
        instance = this;
    }

    private void Start()
    {
        AssetBundle assetBundle = AssetBundle.LoadFromFile(ResolveBundlePath(bundleUrl));

        if (assetBundle == null)
        {
            Debug.Log("Failed to load AssetBundle!");
            return;
        }

        allPlayableAssets = assetBundle.LoadAllAssets<PlayableAsset>();

        assetBundle.Unload(false);
    }

    // Maps a project-relative StreamingAssets path to the platform's StreamingAssets folder.
    private static string ResolveBundlePath(string path)
    {
        const string prefix = "Assets/StreamingAssets/";
        // Example: the default path becomes the platform StreamingAssets folder joined with
        // myAssetBundle, and paths without the prefix pass through unchanged.
        if (path.StartsWith(prefix, System.StringComparison.Ordinal))
        {
            return System.IO.Path.Combine(Application.streamingAssetsPath, path.Substring(prefix.Length));
        }
        return path;
    }
}
