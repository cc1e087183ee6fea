/*
 * Caches the object's start position on Awake and, on demand, fills a serialized list with the
 * animation names of a Spine skeleton.
 */
using System.Collections.Generic;
using Spine.Unity;
using UnityEngine;

public class BgAnimationOrder : MonoBehaviour
{
    [ReadOnly] [SerializeField] private List<string> animationNames;
    private Vector2 startPosition;

    private void Awake()
    {
        startPosition = gameObject.transform.position;
    }

    public List<string> GetAnimationNames()
    {
        return animationNames;
    }

    public Vector2 GetStartPosition()
    {
        return startPosition;
    }

    /// <summary>
    /// Replaces the list on each call and needs a SkeletonAnimation on this object or a child; the
    /// first one found is used.
    /// </summary>
    public void GenerateList()
    {
        animationNames = new List<string>();
        var skeleton = GetComponentInChildren<SkeletonAnimation>();
        foreach (var name in skeleton.Skeleton.Data.Animations)
        {
            animationNames.Add(name.Name);
        }
    }
}
