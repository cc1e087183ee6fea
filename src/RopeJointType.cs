/*
 * Links each rope joint to the previous joint and draws a line between them. Start relies on
 * RopeParts.instance, which is set in Awake, to pick the target.
 */
using UnityEngine;

public class RopeJointType : MonoBehaviour
{
    public JointType jointType;

    public GameObject target;
    private LineRenderer lineRenderer;
    
    private void Start() {
        FindTarget();
        
        if (GetComponent<LineRenderer>()) {
            lineRenderer = GetComponent<LineRenderer>();
        }
    }

    private void FixedUpdate() {
        if (GetComponent<LineRenderer>()) {
            // The line is redrawn each physics step from this joint to its target.
            lineRenderer.SetPosition(0, transform.position);
            lineRenderer.SetPosition(1, target.transform.position);
        }
    }
    
    private void FindTarget() {
        // The search starts at index 1, so the first joint is never assigned a target here. The
        // target is taken by hierarchy position: sibling index 3 gives ropeParts[2]. This means
        // the list order must match the child order.
        for (int i = 1; i < RopeParts.instance.ropeParts.Count; i++) {
            if (RopeParts.instance.ropeParts[i].joint.name.Equals(gameObject.name)) {
                target = RopeParts.instance.ropeParts[transform.GetSiblingIndex() - 1].joint;
                return;
            }
        }
    }
}
