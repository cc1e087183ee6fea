/*
 * Keeps a static reference to the instance that woke last, plus a serialized list of addressable
 * character entries. When forBuild is set, it waits for the end of the first frame after Start and
 * then asks the AddressablesDownloader singleton to download the characters.
 */
using System.Collections;
using System.Collections.Generic;
using SELDELOR.AddressableSystem;
using UnityEngine;
using UnityEngine.AddressableAssets;

public class BgTimelineCharacters : MonoBehaviour
{
    #region Variables

    /// <summary>
    /// Tells if this is being used for downloadable assets via the build 
    /// </summary>
    public bool forBuild;

    public static BgTimelineCharacters instance;
    public List<DownloadableCharacters> characters;

    #endregion

    #region UnityMethods

    private void Awake()
    {
        // Each Awake overwrites the static field, so with several instances only the last one to
        // wake is reachable.
        instance = this;
    }

    private void Start()
    {
        if (forBuild)
        {
            StartCoroutine(LateStart());
        }
    }

    IEnumerator LateStart()
    {
        yield return new WaitForEndOfFrame();
        AddressablesDownloader.Instance.DownloadCharacters();
    }

    #endregion
}

[System.Serializable]
public class DownloadableCharacters
{
    #region Variables

    public string assetReferenceKey;
    public AssetReference characterAssetReference;

    #endregion
}
