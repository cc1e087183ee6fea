/*
 * Keeps the target Transform's z rotation matched to the rotation of a Spine region attachment.
 * Start caches the attachment and bone of the named slot once, and Update copies the attachment's
 * Rotation, in degrees, onto the target every frame.
 */
using UnityEngine;
using Spine.Unity;
using Spine;

public class AttachToSpineCustom : MonoBehaviour
{
    Bone bone;
    private SkeletonAnimation skeletonAnimation;
    public string slotName;
    public Transform target;

    private RegionAttachment original;
    void Start()
    {
        skeletonAnimation = GetComponent<SkeletonAnimation>();
        // The cast throws if the slot holds an attachment of another kind, and it yields null if
        // the slot is empty.
        original = (RegionAttachment)skeletonAnimation.skeleton.FindSlot(slotName).Attachment;
        bone = skeletonAnimation.skeleton.FindSlot(slotName).Bone;
    }
    
    void Update()
    {
        // The bone is used only as a guard, so Update does nothing until Start has found the slot.
        if (bone == null) { return; }
        target.rotation = Quaternion.Euler(0, 0, original.Rotation);
            
    }
}
