/*
 * Lets the scene drive the main camera. While moveCamera is true, Update copies the x and y of
 * cameraPosition onto the camera, keeps the camera's own z, and applies orthographicSize.
 * ExecuteAlways makes this run in the editor as well. When BG_TutorialObject raises OnMoveCamera,
 * a coroutine pans cameraPosition to a fixed point and back. It turns moveCamera on for the pan
 * and off at the end.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[ExecuteAlways]
public class BgCameraControl : MonoBehaviour
{
    public Camera mainCam;
    public bool moveCamera = false;
    public float orthographicSize = 6.21f;
    public Transform cameraPosition;

    private void Awake()
    {
        // A camera assigned in the inspector is kept; otherwise the one held by
        // CameraMoveController is used, if that instance exists.
        if (mainCam == null)
        {
            if (CameraMoveController.instance != null)
            {
                mainCam = CameraMoveController.instance.mainCam;
            }
        }
    }

    void OnEnable()
    {
        BG_TutorialObject.OnMoveCamera += CameraMoveTutorial;
    }

    void OnDisable()
    {
        BG_TutorialObject.OnMoveCamera -= CameraMoveTutorial;
    }

    void Update()
    {
        if (moveCamera)
        {
            //get the camera game object and change its x and y without changing its z
            mainCam.transform.position = new Vector3(cameraPosition.position.x, cameraPosition.position.y, mainCam.transform.position.z);

            //get the camera's Camera component and change its Orthographic Size with regular functions
            mainCam.orthographicSize = orthographicSize;
        }
    }

    public void CameraMoveTutorial()
    {
        Debug.Log("Camera move tutorial - bg camera control");
        StartCoroutine(CameraMoveTutorialCoroutine());
    }


    IEnumerator CameraMoveTutorialCoroutine()
    {
        Debug.Log("Camera move tutorial coroutine - bg camera control");
        yield return new WaitForSeconds(0.2f);

        //move camera to the end position
        float timeToTarget = 1.5f;
        float time = 0;
        Vector3 startPos = mainCam.gameObject.transform.position;
        Vector3 endPos = new Vector3(-3.39f, 0, 0);
        moveCamera = true;

        // The lerp fraction is elapsed time over 1.5 s, so at 0.75 s the point sits halfway. The
        // loop exits before the fraction reaches 1.
        while (time < timeToTarget)
        {
            cameraPosition.localPosition = Vector3.Lerp(startPos, endPos, time / timeToTarget);
            time += Time.deltaTime;
            yield return null;
        }

        //wait briefly
        yield return new WaitForSeconds(0.1f);

        //move camera back
        time = 0;
        while (time < timeToTarget)
        {
            cameraPosition.localPosition = Vector3.Lerp(endPos, startPos, time / timeToTarget);
            time += Time.deltaTime;
            yield return null;
        }

        // Once moveCamera is off, Update stops copying, and the camera stays where the last frame
        // put it.
        moveCamera = false;
    }
}
