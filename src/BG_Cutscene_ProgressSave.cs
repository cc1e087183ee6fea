/*
 * Records which cutscene sprites ended hidden or visible and reapplies that state after a level
 * load. Two name lists, stored per profile through PlayerPrefsX, hold the hidden and the shown
 * objects. AddAssetToList fills them from the objects bound to a timeline, and
 * SaveCutsceneAssetsList writes them under the same keys that LoadCutsceneAssetsList reads. On
 * enable the lists are reloaded and UpdateAssets is hooked to LevelManager.onLevelLoad; it starts
 * a coroutine that sets alpha to 0 or 1 on matching sprites under parentObject. The static
 * instance is set in Awake, so the last component to wake is the one reached through it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class BG_Cutscene_ProgressSave : MonoBehaviour
{
	public static BG_Cutscene_ProgressSave instance;
    /// <summary>
    /// Root whose SpriteRenderers, including inactive ones, are searched by name when the saved
    /// state is reapplied.
    /// </summary>
    public GameObject parentObject;
    /// <summary>
    /// Names of objects to fade to alpha 0 on level load, stored under the profile name followed by
    /// cutsceneassetslist.
    /// </summary>
    public List<string> cutsceneAssetsDisable;
    /// <summary>
    /// Names of objects to set back to alpha 1; this list is applied after the hidden list, so a
    /// name in both ends up visible.
    /// </summary>
    public List<string> cutsceneAssetsEnable;

    void Awake()
    {
        instance = this;
    }

    private void OnEnable()
    {
        // The lists are reloaded on every enable, so a profile change between enables picks up
        // that profile's lists.
        LoadCutsceneAssetsList();
        StartCoroutine(OnLateEnable());
    }

    private IEnumerator OnLateEnable()
    {
        // LevelManager may not exist yet when this component enables, so the subscription waits
        // for its instance rather than dereferencing null.
        yield return new WaitUntil(() => LevelManager.instance != null);

        LevelManager.instance.onLevelLoad += UpdateAssets;
    }

    private void OnDisable()
    {
        // Guarded because LevelManager can already be gone during teardown; removing the handler
        // here keeps the next enable from subscribing it a second time.
        if (LevelManager.instance != null)
            LevelManager.instance.onLevelLoad -= UpdateAssets;
    }

    public void LoadCutsceneAssetsList()
    {
        cutsceneAssetsDisable.Clear();
        // Keys are the profile name with a fixed suffix, so each profile keeps its own lists; the
        // field is replaced by a new list copied from the stored array.
        cutsceneAssetsDisable = new List<string>(PlayerPrefsX.GetStringArray(BG_ProfileData.Instance.profileName + "cutsceneassetslist"));

        cutsceneAssetsEnable.Clear();
        cutsceneAssetsEnable = new List<string>(PlayerPrefsX.GetStringArray(BG_ProfileData.Instance.profileName + "cutsceneassetslistenabled"));
    }

    /// <summary>
    /// Called by onLevelLoad; the work runs as a coroutine so that it can wait for the end of the
    /// frame.
    /// </summary>
    private void UpdateAssets()
    {
        StartCoroutine(UpdateCutsceneAssets());
    }

    private IEnumerator UpdateCutsceneAssets()
    {
        SpriteRenderer[] children = new SpriteRenderer[0];
        // Includes inactive children, so hidden objects can still be matched by name. The array is
        // taken before the wait, so renderers created later in that frame are not searched.
        children = parentObject.transform.GetComponentsInChildren<SpriteRenderer>(true);

        yield return new WaitForEndOfFrame();

        // Each name matches the first renderer whose GameObject name equals it exactly, and names
        // with no match are skipped. Only alpha changes; the RGB of the color is kept.
        foreach (string name in cutsceneAssetsDisable)
        {
            if (parentObject != null)
            {
                GameObject obj = null;

                for (int i = 0; i < children.Length; i++)
                {
                    if (children[i].gameObject.name.Equals(name))
                    {
                        obj = children[i].gameObject;
                        break;
                    }
                }

                if (obj != null)
                {
                    if (obj.GetComponent<SpriteRenderer>())
                    {
                        Color tempColor = obj.GetComponent<SpriteRenderer>().color;
                        obj.GetComponent<SpriteRenderer>().color = new Color(tempColor.r, tempColor.g, tempColor.b, 0);
                    }
                    else if (obj.GetComponentInChildren<SpriteRenderer>(true))
                    {
                        for (int i = 0; i < obj.transform.childCount; i++)
                        {
                            if (!obj.transform.GetChild(i).GetComponent<Animator>())
                            {
                                Color tempColor = obj.GetComponentInChildren<SpriteRenderer>(true).color;
                                obj.GetComponentInChildren<SpriteRenderer>(true).color = new Color(tempColor.r, tempColor.g, tempColor.b, 0);
                            }
                        }
                    }
                }
            }
        }

        // This pass runs after the hidden pass. Example: if tree is in both lists, its alpha is
        // first set to 0 and then to 1, so it ends visible.
        foreach (string name in cutsceneAssetsEnable)
        {
            if (parentObject != null)
            {
                GameObject obj = null;
                for (int i = 0; i < children.Length; i++)
                {
                    if (children[i].gameObject.name.Equals(name))
                    {
                        obj = children[i].gameObject;
                        break;
                    }
                }

                if (obj != null)
                {
                    if (obj.GetComponent<SpriteRenderer>())
                    {
                        Color tempColor = obj.GetComponent<SpriteRenderer>().color;
                        obj.GetComponent<SpriteRenderer>().color = new Color(tempColor.r, tempColor.g, tempColor.b, 1);
                    }
                    else if (obj.GetComponentInChildren<SpriteRenderer>(true))
                    {
                        for (int i = 0; i < obj.transform.childCount; i++)
                        {
                            if (!obj.transform.GetChild(i).GetComponent<Animator>())
                            {
                                Color tempColor = obj.GetComponentInChildren<SpriteRenderer>(true).color;
                                obj.GetComponentInChildren<SpriteRenderer>(true).color = new Color(tempColor.r, tempColor.g, tempColor.b, 1);
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Syncs the lists with the objects bound to the timeline that the global PlayableDirector is
    /// playing. Only the first record whose playable asset has the same name is used, because of
    /// the break. Each bound object's name moves into the list that matches its current visibility,
    /// so a name whose object has a sprite ends up in just one of the two lists.
    /// </summary>
    public void AddAssetToList()
    {
        if (BgTimelineController.instance.bindingList.Count > 0)
        {
            foreach (BgTimelineAssetRecordList recordList in BgTimelineController.instance.bindingList)
            {
                if(recordList != null && recordList.playableAsset != null && recordList.playableAsset.name == BgTimelineController.instance.globalPlayableDirector.playableAsset.name)
                {
                    if (recordList.trackList.Count > 0)
                    {
                        foreach(GameObject obj in recordList.trackList)
                        {
                            // An object with its own SpriteRenderer counts as hidden when that
                            // renderer's alpha is exactly 0.
                            if (obj.GetComponent<SpriteRenderer>())
                            {
                                if (!cutsceneAssetsDisable.Contains(obj.name))
                                {
                                    if (obj.GetComponent<SpriteRenderer>().color.a == 0)
                                    {
                                        cutsceneAssetsDisable.Add(obj.name);

                                        if(cutsceneAssetsEnable.Contains(obj.name))
                                            cutsceneAssetsEnable.Remove(obj.name);
                                    }
                                }
                            }
                            else if(!obj.GetComponent<SpriteRenderer>())
                            {
                                // Without its own renderer, the first SpriteRenderer found among
                                // its active children decides. An object whose localScale.x is 0
                                // counts as hidden even at full alpha.
                                if (!cutsceneAssetsDisable.Contains(obj.name))
                                {
                                    if (obj.GetComponentInChildren<SpriteRenderer>())
                                    {
                                        if (obj.GetComponentInChildren<SpriteRenderer>().color.a == 0 || obj.transform.localScale.x == 0)
                                        {
                                            cutsceneAssetsDisable.Add(obj.name);

                                            if (cutsceneAssetsEnable.Contains(obj.name))
                                                cutsceneAssetsEnable.Remove(obj.name);
                                        }
                                    }
                                }
                            }

                            // Second check on the same object: a nonzero alpha moves the name into
                            // the visible list. Example: an object listed as hidden whose alpha is
                            // now 0.5 is added here and removed from the hidden list.
                            if (obj.GetComponent<SpriteRenderer>())
                            {
                                if (!cutsceneAssetsEnable.Contains(obj.name))
                                {
                                    if (obj.GetComponent<SpriteRenderer>().color.a != 0)
                                    {
                                        cutsceneAssetsEnable.Add(obj.name);

                                        if (cutsceneAssetsDisable.Contains(obj.name))
                                            cutsceneAssetsDisable.Remove(obj.name);
                                    }
                                }
                            }
                            else if (!obj.GetComponent<SpriteRenderer>())
                            {
                                if (!cutsceneAssetsEnable.Contains(obj.name))
                                {
                                    if (obj.GetComponentInChildren<SpriteRenderer>())
                                    {
                                        // Visible needs both a nonzero alpha and a nonzero x
                                        // scale. This is the exact opposite of the hidden test
                                        // above, so one object cannot pass both.
                                        if (obj.GetComponentInChildren<SpriteRenderer>().color.a != 0 && obj.transform.localScale.x != 0)
                                        {
                                            cutsceneAssetsEnable.Add(obj.name);

                                            if (cutsceneAssetsDisable.Contains(obj.name))
                                                cutsceneAssetsDisable.Remove(obj.name);
                                        }
                                    }
                                }
                            }
                        }
                    }
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Variant for a given playable asset, matched by name. It looks only at objects that have
    /// their own SpriteRenderer and whose name is not yet in the hidden list. Each one goes into
    /// the hidden or the visible list by its alpha, and no name is removed from the other list.
    /// </summary>
    public void AddAssetToList(UnityEngine.Playables.PlayableAsset pa)
    {
        if (BgTimelineController.instance.bindingList.Count > 0)
        {
            foreach (BgTimelineAssetRecordList recordList in BgTimelineController.instance.bindingList)
            {
                if (recordList != null && recordList.playableAsset != null && recordList.playableAsset.name == pa.name)
                {
                    if (recordList.trackList.Count > 0)
                    {
                        foreach (GameObject obj in recordList.trackList)
                        {
                            if (obj.GetComponent<SpriteRenderer>())
                            {
                                if (!cutsceneAssetsDisable.Contains(obj.name))
                                {
                                    if (obj.GetComponent<SpriteRenderer>().color.a == 0)
                                    {
                                        cutsceneAssetsDisable.Add(obj.name);
                                    }
                                    else
                                    {
                                        cutsceneAssetsEnable.Add(obj.name);
                                    }
                                }
                            }
                        }
                    }
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Persists both lists under the same per-profile keys that LoadCutsceneAssetsList reads;
    /// nothing is written until this method is called.
    /// </summary>
    public void SaveCutsceneAssetsList()
    {
        PlayerPrefsX.SetStringArray(BG_ProfileData.Instance.profileName + "cutsceneassetslist", cutsceneAssetsDisable.ToArray());
        PlayerPrefsX.SetStringArray(BG_ProfileData.Instance.profileName + "cutsceneassetslistenabled", cutsceneAssetsEnable.ToArray());
    }
}
