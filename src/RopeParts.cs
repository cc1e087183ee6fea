/*
 * Holds the ordered list of rope joints as a static instance and controls their LineRenderers
 * together. Joints without a LineRenderer are skipped by every method.
 */
using System.Collections.Generic;
using UnityEngine;

public class RopeParts : MonoBehaviour
{
    public bool hideAtStart;
    
    /// <summary>
    /// RopeJointType.FindTarget reads this list, and its order must match the joints' sibling
    /// order.
    /// </summary>
    public List<RopeJointsListObject> ropeParts = new List<RopeJointsListObject>();

    public static RopeParts instance;
    private void Awake() {
        instance = this;
        
        if (hideAtStart) {
            // Hiding sets widthMultiplier to 0 rather than disabling renderers, so ShowLine only
            // needs to set it back to 1.
            HideLine();
        }
    }

    public void ClearList() {
        // After this, a RopeJointType that runs its Start finds no target.
        ropeParts.Clear();
    }

    public void SetWidth(float width) {
        foreach (var t in ropeParts)
        {
            if (t.joint.GetComponent<LineRenderer>()) {
                // startWidth and endWidth are scaled by widthMultiplier, so a hidden line stays
                // hidden until ShowLine is called.
                t.joint.GetComponent<LineRenderer>().startWidth = width;
                t.joint.GetComponent<LineRenderer>().endWidth = width;
            }
        }
    }

    public void ShowLine() {
        foreach (var t in ropeParts) {
            if (t.joint.GetComponent<LineRenderer>()) {
                t.joint.GetComponent<LineRenderer>().widthMultiplier = 1;
            }
        }
    }

    public void HideLine() {
        foreach (var t in ropeParts) {
            if (t.joint.GetComponent<LineRenderer>()) {
                t.joint.GetComponent<LineRenderer>().widthMultiplier = 0;
            }
        }
    }
}

/// <summary>
/// One inspector-editable list entry that pairs a joint object with its JointType.
/// </summary>
[System.Serializable]
public class RopeJointsListObject
{
    public GameObject joint;
    
    public JointType jointType;
}
