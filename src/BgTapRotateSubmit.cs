/*
 * Runs a dial code puzzle. Tapping rotateObject steps to the next symbolsAndRotation entry and
 * turns to its angle, while tapping submitButton appends that entry's symbol to currentCode and
 * fires the next submitEvent. After each full round of submitEvents, CheckWin compares currentCode
 * with correctSymbolCode, ending the minigame on a match or clearing the code on a miss.
 * InputManager input is disabled while the dial turns and for a set time after each submission.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Serialization;
using MyBox;

public class BgTapRotateSubmit : MiniGameInputController
{
    [Serializable]
    public struct SymbolsAndRotation
    {
        public char symbol;
        public float symbolRotationPos;
    }

    public bool canPlay;


    public GameObject rotateObject;
    public Transform submitButton;

    /// <summary>
    /// Index of the dial's current entry; it starts at 0, so the first tap turns to entry 1.
    /// </summary>
    int positionCounter;
    public float rotationMoveTime;
    public float submitBlockClickDuration;
    public float incorrectBlockClickDuration;
    public SymbolsAndRotation[] symbolsAndRotation;
    public string correctSymbolCode;
    public string currentCode;
    public BgEventSystem[] submitEvent;
    int submitCounter;

    bool canClick = true;

    public bool CanPlay {
        get {
            return canPlay;
        }
        set {
            canPlay = value;
        }
    }

    public BgEventSystem completed;
    public BgEventSystem incorrect;
    public BgEventSystem onClick;
    public BgEventSystem onSubmit;


    public override void Pressed(Vector3 position, UnityEngine.RaycastHit2D hitObject)
    {
        base.Pressed(position, hitObject);

        // RaycastHit2D converts to false when nothing was hit.
        if (canClick == false || canPlay == false || !hitObject)
        {
            return;
        }
        
        if (hitObject.collider.gameObject == rotateObject)
        {
            canClick = false;
            onClick.InvokeEvents();
            if (positionCounter == symbolsAndRotation.Length - 1)
            {
                positionCounter = 0;
            }
            else
            {
                positionCounter++;
            }

            // Turned back on at the end of RotateTo together with canClick.
            InputManager.instance.DisableInputs();
            StartCoroutine(RotateTo(symbolsAndRotation[positionCounter].symbolRotationPos));
            

            
        }
        
        if (hitObject.collider.transform == submitButton)
        {
            canClick = false;
            onSubmit.InvokeEvents();
            SubmitSymbol();
            // Advanced after SubmitSymbol, so CheckWin sees the index of the event just fired.
            // Example with 4 submitEvents: the fourth submit runs at index 3, triggers the code
            // check, then the counter wraps to 0.
            if (submitCounter == submitEvent.Length-1)
            {
                submitCounter = 0;
            }

            else
            {
                submitCounter++;
            }
            
            
        }
        
        
    }

    IEnumerator RotateTo(float symbolRotationPos)
    {
        float elapsed = 0f;
        Quaternion currentRot = rotateObject.transform.localRotation;
        // Absolute z angle; Quaternion.Lerp clamps the factor so the dial ends exactly on it.
        Quaternion nextRot = Quaternion.Euler(0,0,symbolRotationPos);
        while (elapsed < rotationMoveTime)
        {
            elapsed += Time.deltaTime;
            rotateObject.transform.localRotation = Quaternion.Lerp(currentRot, nextRot, elapsed / rotationMoveTime);
            yield return null;
        }

        canClick = true;
        InputManager.instance.EnableInputs();
        yield return null;
    }

    public void SubmitSymbol()
    {
        currentCode = currentCode + symbolsAndRotation[positionCounter].symbol.ToString();
        submitEvent[submitCounter].InvokeEvents();
        CheckWin();

    }

    IEnumerator BlockClickForSeconds(float seconds)
    {
        InputManager.instance.DisableInputs();
        yield return new WaitForSeconds(seconds);
        InputManager.instance.EnableInputs();

    }

    public void CheckWin()
    {
        // The code is compared only on the last submit of a round, so if it started empty its
        // length then equals the number of submitEvents.
        if (submitCounter == submitEvent.Length - 1)
        {
            Debug.Log("Ima ih 4");
            if (correctSymbolCode == currentCode)
            {
                canClick = false;
                canPlay = false;
                Debug.Log("Tacan je");
                completed.InvokeEvents();
                if (GetComponent<MinigameObject>() == true)
                {
                    MinigameController.instance.SetEndFinish(GetComponent<MinigameObject>());
                }
            }
            else
            {
                // Clearing the code starts the next round from empty.
                currentCode = "";
                Debug.Log("Netacan je");
                incorrect.InvokeEvents();
                // canClick returns at once, but InputManager input stays off for
                // incorrectBlockClickDuration.
                StartCoroutine(BlockClickForSeconds(incorrectBlockClickDuration));
                canClick = true;
            }
        }
        else
        {
            canClick = true;
            StartCoroutine(BlockClickForSeconds(submitBlockClickDuration));
            
        }
    }
    public override void MiniGameSkipped(string miniGameId)
    {
        base.MiniGameSkipped(miniGameId);
        MinigameController.instance.IsMiniGameActive();
    }

    public void FinishMinigame(bool includeEvents)
    {

        if (MinigameController.instance.IsMiniGameActive())
        {

            if (includeEvents)
            {
                completed.InvokeEvents();
            }

            MinigameController.instance.Finish();
        }
    }
}
