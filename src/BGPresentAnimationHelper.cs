/*
 * Opens the present's Spine gift on track 0 and queues the open-idle animation to follow it, with
 * neither animation looping.
 */
using Spine.Unity;
using UnityEngine;

public class BGPresentAnimationHelper : MonoBehaviour
{
    public GameObject present;

    public void PlayPresentSpineAnimation()
    {
        SkeletonGraphic skeletonGraphic = present.GetComponentInChildren<SkeletonGraphic>();
        skeletonGraphic.AnimationState.SetAnimation(0, "gift_open", false);
        skeletonGraphic.AnimationState.AddAnimation(0, "gift_open_idle", false, 0f);
    }
}
