/*
 * Hides and restores attachments on named slots of this object's Spine skeleton. Start saves the
 * attachment of each slot in editParts and then clears the slots in disableOnStartParts. The
 * Enable methods restore saved attachments, while DisableSlot clears a slot.
 */
using System.Collections.Generic;
using Spine;
using Spine.Unity;
using UnityEngine;

public class CustomSpineActions : MonoBehaviour
{
    private SkeletonAnimation mySkeletonAnimation;
    
    public List<string> editParts;
    public List<string> disableOnStartParts;

    /// <summary>
    /// Parallel to editParts: attachments[i] is what slot editParts[i] held at Start.
    /// </summary>
    private List<Attachment> attachments;
    
    private List<string> permanentlyDisabled;

    private bool hasPermanentlyDisabled;

    // Start is called before the first frame update
    void Start() {
        permanentlyDisabled = new List<string>();
        
        mySkeletonAnimation = GetComponent<SkeletonAnimation>();
        attachments = new List<Attachment>();

        // The attachments are captured before any slot is cleared, so a slot listed in both lists
        // can still be restored later.
        for (int i = 0; i < editParts.Count; i++) {
            attachments.Add(mySkeletonAnimation.skeleton.FindSlot(editParts[i]).Attachment);
        }

        for (int i = 0; i < disableOnStartParts.Count; i++) {
            mySkeletonAnimation.skeleton.FindSlot(disableOnStartParts[i]).Attachment = null;
        }
    }

    public void EnableSlot(string nameOfSlot) {
        Debug.Log("EnableSlot: " + nameOfSlot);
        for (int i = 0; i < editParts.Count; i++) {
            // Only the first matching entry is restored, and a name not in editParts changes
            // nothing.
            if (editParts[i] == nameOfSlot) {
                mySkeletonAnimation.skeleton.FindSlot(editParts[i]).Attachment = attachments[i];
                return;
            }
        }
    }

    public void EnableAll() {
        Debug.Log("EnableAll spine slots: ");

        for (int i = 0; i < editParts.Count; i++) {
            mySkeletonAnimation.skeleton.FindSlot(editParts[i]).Attachment = attachments[i];
        }
    }

    public void DisableSlot(string nameOfSlot) {
        Debug.Log("DisableSlot: " + nameOfSlot);
        // This works on any slot name, including ones absent from editParts, which have nothing
        // saved to restore.
        mySkeletonAnimation.skeleton.FindSlot(nameOfSlot).Attachment = null;
    }

    public void DisablePermanently(string nameOfSlot) {
        hasPermanentlyDisabled = true;
        // There is no removal, and a duplicate name is cleared again on each pass.
        permanentlyDisabled.Add(nameOfSlot);
    }

    private void Update() {
        if (hasPermanentlyDisabled) {
            for (int i = 0; i < permanentlyDisabled.Count; i++) {
                // Clearing every frame overrides animations, and also undoes EnableSlot or
                // EnableAll on a listed slot by the next frame.
                DisableSlot(permanentlyDisabled[i]);
            }
        }
    }

    public void PlayAnimation(string anim) {
        GetComponent<SkeletonAnimation>().PlayCustomSpineAnimation(false, 0f, 0f, 0f, false, true, true, anim, "", SpriteMaskInteraction.None, 1f);
    }
}
