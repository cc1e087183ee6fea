/*
 * Holds a per-object 2D pivot offset, editable in the inspector.
 */
using Spine.Unity.Examples;
using UnityEngine;

public class InteractablePivotOffset : MonoBehaviour
{
    public Vector2 pivotOffset = new Vector2();
}
