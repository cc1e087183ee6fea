/*
 * Draws each rope as a two-point LineRenderer from its ropeObject to its targetObject, using world
 * x and y with z set to 0. SetupRope runs on enable and adds a renderer where none exists. Update
 * then rewrites both end points every frame, so the lines follow moving objects. RopeKeyPoint
 * pairs the two objects.
 */
using System.Collections.Generic;
using UnityEngine;

public class BgRopeSimulation : MonoBehaviour
{
    public Material ropeMaterial;
    /// <summary>
    /// Each entry's ropeObject carries the LineRenderer; a null targetObject leaves that line's
    /// points unchanged.
    /// </summary>
    public List<RopeKeyPoint> ropeKeyPoints;
    
    private void OnEnable()
    {
        SetupRope();
    }

    /// <summary>
    /// The end points follow the objects every frame, not only at setup.
    /// </summary>
    private void Update()
    {
        UpdateRopeKeyPoints();
    }

    public void SetupRope()
    {
        // Both branches set the points and the material the same way; they differ only in creating
        // the renderer and setting its layer.
        for(int i = 0; i < ropeKeyPoints.Count; i++)
        {
            if (!ropeKeyPoints[i].ropeObject.GetComponent<LineRenderer>())
            {
                ropeKeyPoints[i].ropeObject.AddComponent<LineRenderer>();
                // The "UI" sorting layer is set only on renderers created here; an existing
                // renderer keeps its layer.
                ropeKeyPoints[i].ropeObject.GetComponent<LineRenderer>().sortingLayerName = "UI";

                if (ropeKeyPoints[i].ropeObject != null && ropeKeyPoints[i].targetObject != null)
                {
                    // Indices 0 and 1 fit a new LineRenderer's default of two positions.
                    ropeKeyPoints[i].ropeObject.GetComponent<LineRenderer>().SetPosition(0, new Vector3(ropeKeyPoints[i].ropeObject.transform.position.x, ropeKeyPoints[i].ropeObject.transform.position.y, 0f));
                    ropeKeyPoints[i].ropeObject.GetComponent<LineRenderer>().SetPosition(1, new Vector3(ropeKeyPoints[i].targetObject.transform.position.x, ropeKeyPoints[i].targetObject.transform.position.y, 0f));
                }

                if (ropeMaterial != null)
                {
                    // Applied only when a material is assigned; otherwise the renderer keeps its
                    // own.
                    ropeKeyPoints[i].ropeObject.GetComponent<LineRenderer>().material = ropeMaterial;
                }
            }
            else
            {
                if (ropeKeyPoints[i].ropeObject != null && ropeKeyPoints[i].targetObject != null)
                {
                    ropeKeyPoints[i].ropeObject.GetComponent<LineRenderer>().SetPosition(0, new Vector3(ropeKeyPoints[i].ropeObject.transform.position.x, ropeKeyPoints[i].ropeObject.transform.position.y, 0f));
                    ropeKeyPoints[i].ropeObject.GetComponent<LineRenderer>().SetPosition(1, new Vector3(ropeKeyPoints[i].targetObject.transform.position.x, ropeKeyPoints[i].targetObject.transform.position.y, 0f));
                }

                if (ropeMaterial != null)
                {
                    ropeKeyPoints[i].ropeObject.GetComponent<LineRenderer>().material = ropeMaterial;
                }
            }
        }
    }

    public void UpdateRopeKeyPoints()
    {
        for (int i = 0; i < ropeKeyPoints.Count; i++)
        {
            // A renderer removed at runtime is re-added here without a sorting layer or material.
            if (!ropeKeyPoints[i].ropeObject.GetComponent<LineRenderer>())
            {
                ropeKeyPoints[i].ropeObject.AddComponent<LineRenderer>();
                if (ropeKeyPoints[i].ropeObject != null && ropeKeyPoints[i].targetObject != null)
                {
                    ropeKeyPoints[i].ropeObject.GetComponent<LineRenderer>().SetPosition(0, new Vector3(ropeKeyPoints[i].ropeObject.transform.position.x, ropeKeyPoints[i].ropeObject.transform.position.y, 0f));
                    ropeKeyPoints[i].ropeObject.GetComponent<LineRenderer>().SetPosition(1, new Vector3(ropeKeyPoints[i].targetObject.transform.position.x, ropeKeyPoints[i].targetObject.transform.position.y, 0f));
                }
            }
            else
            {
                if (ropeKeyPoints[i].ropeObject != null && ropeKeyPoints[i].targetObject != null)
                {
                    // Rewritten every frame, whether or not either end moved.
                    ropeKeyPoints[i].ropeObject.GetComponent<LineRenderer>().SetPosition(0, new Vector3(ropeKeyPoints[i].ropeObject.transform.position.x, ropeKeyPoints[i].ropeObject.transform.position.y, 0f));
                    ropeKeyPoints[i].ropeObject.GetComponent<LineRenderer>().SetPosition(1, new Vector3(ropeKeyPoints[i].targetObject.transform.position.x, ropeKeyPoints[i].targetObject.transform.position.y, 0f));
                }
            }
        }
    }
}

[System.Serializable]
public class RopeKeyPoint
{
    /// <summary>
    /// The start of the line and the owner of its LineRenderer.
    /// </summary>
    public GameObject ropeObject;
    public GameObject targetObject;
}
