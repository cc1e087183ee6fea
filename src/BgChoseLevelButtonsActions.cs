/*
 * Handles level-select buttons. A click resets the children of parentObject to unit scale,
 * enlarges the clicked button and raises onSelectLevelEvent. While this object is enabled it
 * stores 0 under the "spinWheel" PlayerPrefs key, and it stores 1 when disabled. Increment and
 * Decrement move the scrollbar by Step through a coroutine that interpolates toward the new value.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class BgChoseLevelButtonsActions : MonoBehaviour
{
    public static BgChoseLevelButtonsActions instance;

    public GameObject parentObject;
    public Sprite blackDot;
    public Sprite whiteDot;
    public BgEventSystem onSelectLevelEvent; 

    [Header("Scroll View")]
    public Scrollbar Target;

    public float zoomInVal = 1.2f;
    public float Step=0.1f;
    public float time = 1;

    public void ButtonClicked(Transform button)
    {
        // Deselecting first returns earlier enlarged children to scale 1 before the clicked one is
        // enlarged.
        DeselectAll();
        button.localScale = new Vector3(zoomInVal, zoomInVal, 1);
        onSelectLevelEvent.InvokeEvents();
        
    }

    private void DeselectAll()
    {
        for (int i = 0; i < parentObject.transform.childCount; i++)
        {
            if (parentObject.transform.GetChild(i).localScale != Vector3.one)
            {
                parentObject.transform.GetChild(i).localScale = Vector3.one;

            }
        }
    }

    #region Prevent Spin Wheel

    private void OnEnable()
    {
        PlayerPrefs.SetInt("spinWheel", 0);
    }

    private void OnDisable()
    {
        PlayerPrefs.SetInt("spinWheel", 1);
    }
    #endregion


    #region Scroll button control

    public void Increment()
    {
        // Increment lowers the scrollbar value by Step and Decrement raises it.
        StartCoroutine(SmoothScrolling(Target.value, Target.value - Step, time));
    }

    IEnumerator SmoothScrolling(float minValue, float maxValue, float totalTime)
    {
        float time = 0.0f;
        float value = 0.0f;
        // The duration scales with the distance. For example, Step 0.1 with time 1 gives a
        // totalTime of 0.1.
        totalTime = Mathf.Abs(maxValue - minValue) * totalTime;

        while (time <= totalTime)
        {
            value = (time / totalTime);

            Target.value = Mathf.Lerp(minValue, maxValue, value);
            time += (totalTime) * Time.deltaTime;
            yield return new WaitForEndOfFrame();
        }
    }

    public void Decrement()
    {
        StartCoroutine(SmoothScrolling(Target.value, Target.value + Step, time));
    }



    #endregion
}
