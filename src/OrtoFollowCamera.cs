/*
 * Copies another camera's orthographic size onto this object's Camera on every fixed physics step,
 * so the two zoom together.
 */
using UnityEngine;

public class OrtoFollowCamera : MonoBehaviour
{
    public Camera cameraToFollow;
    
    Camera thisCamera;
    void Start()
    {
        thisCamera = GetComponent<Camera>();
    }
    
    void FixedUpdate()
    {
        thisCamera.orthographicSize = cameraToFollow.orthographicSize;
    }
}
