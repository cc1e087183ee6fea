/*
 * Runs a letter-ring minigame: a middle circle rotates to point at one of the outer circles, and
 * the switcher swaps the piece held in the middle with the piece at that position. Each press
 * disables input until its animation ends. After a swap, the letters of circles are joined in
 * array order and compared with finalWord. A match fires completed and reports the finish to
 * MinigameController.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class BgCircleSwitchPlace : MiniGameInputController
{
    [Header("Gameplay Settings")]
    public bool canPlay = true;
    [Space]
    private bool canClick = true;
    public float moveTime;

    /// <summary>
    /// Scratch string built in CheckIfWin and cleared after each check.
    /// </summary>
    private string solution = "";
    public string finalWord;

    public Transform mainParentObject;
    public Transform emptyCircleObject;
    [Header("Clickable objects from Middle Circle")]
    public GameObject middleCircle;
    public GameObject switcher;
    public GameObject moveLeft;
    public GameObject moveRight;

    /// <summary>
    /// The piece currently held in the middle. It starts as emptyCircleObject with the letter "_",
    /// so whichever ring position receives it contributes "_" to the word.
    /// </summary>
    [Space]
    private Circles emptyCircle;
    [Space]
    public Circles[] circles;
    /// <summary>
    /// Temporary used to swap emptyCircle with a ring entry.
    /// </summary>
    private Circles safeCircle;

    private float rotAngle;
    /// <summary>
    /// Index of the outer circle the middle points at; it wraps at both ends.
    /// </summary>
    private int positionCounter = 0;
    private int emptyPositionNumber;

    public BgEventSystem completed;
    public BgEventSystem rotateLeft;
    public BgEventSystem rotateRight;
    public BgEventSystem onSwap;

    public bool CanPlay { get { return canPlay; } set { canPlay = value; } }

    [System.Serializable]
    public struct Circles
    {
        public Transform circleTransform;
        public string circleLetter;
    }

    void Start()
    {
        rotAngle = 360 / circles.Length;
        emptyCircle.circleTransform = emptyCircleObject.transform;
        emptyCircle.circleLetter = "_";
    }

    public override void Pressed(Vector3 position, RaycastHit2D hitObject)
    {
        base.Pressed(position, hitObject);

        if (!canPlay || !canClick || hitObject.collider == null)
            return;

        canClick = false;
        // Input stays off until RotateInnerCircle or CheckIfWin turns it back on; only a press on
        // none of the three controls re-enables it here.
        InputManager.instance.DisableInputs();
        if (hitObject.collider.gameObject == moveRight)
        {
            // For example, with 5 circles, moveRight from 0 wraps to 4, and moveLeft from 4 wraps
            // to 0.
            if(positionCounter == 0)
            {
                positionCounter = circles.Length - 1;
            }
            else
            {
                positionCounter--;
            }
            // The angle is measured after updating positionCounter, from the middle's current up
            // direction to the new target, so each rotation is relative.
            StartCoroutine(RotateInnerCircle(CalculateAngle()));
            rotateRight.InvokeEvents();

        }
        else if (hitObject.collider.gameObject == moveLeft)
        {
            if (positionCounter == circles.Length - 1)
            {
                positionCounter = 0;
            }
            else
            {
                positionCounter++;
            }
            StartCoroutine(RotateInnerCircle(CalculateAngle()));
            rotateLeft.InvokeEvents();

        }
        else if (hitObject.collider.gameObject == switcher)
        {
            // Both branches end with the placed piece under mainParentObject and the picked-up
            // piece under middleCircle; they differ only in where the held piece is parented
            // before the swap.
            if (emptyCircle.circleTransform.gameObject == emptyCircleObject.gameObject)
            {
                SwitchWithHolder(mainParentObject, middleCircle.transform, mainParentObject);
            }
            else
            {
                SwitchWithHolder(middleCircle.transform, middleCircle.transform, mainParentObject);
            }
            onSwap.InvokeEvents();

        }
        else
        {
            canClick = true;
            InputManager.instance.EnableInputs();
        }
    }

    float CalculateAngle()
    {
        // Vector3.SignedAngle around the z axis gives the turn in degrees, between -180 and 180,
        // so the middle turns the shorter way.
        return Vector3.SignedAngle(middleCircle.transform.up, (circles[positionCounter].circleTransform.position - middleCircle.transform.position).normalized, Vector3.forward); ;
    }

    public void SwitchWithHolder(Transform par1, Transform par2, Transform par3)
    {
        canClick = false;
        InputManager.instance.DisableInputs();
        emptyCircle.circleTransform.SetParent(par1);

        // A three-way swap through safeCircle: the ring entry takes the held piece, and the held
        // slot takes the ring piece.
        safeCircle.circleTransform = circles[positionCounter].circleTransform;
        safeCircle.circleLetter = circles[positionCounter].circleLetter;

        circles[positionCounter].circleTransform = emptyCircle.circleTransform;
        circles[positionCounter].circleLetter = emptyCircle.circleLetter;

        emptyCircle.circleTransform = safeCircle.circleTransform;
        emptyCircle.circleLetter = safeCircle.circleLetter;

        // A Unity coroutine runs up to its first yield immediately, so it records both poses
        // before the reparenting below; SetParent keeps world positions by default.
        StartCoroutine(MoveCircleFromHolder());

        emptyCircle.circleTransform.SetParent(par2);
        circles[positionCounter].circleTransform.SetParent(par3);
        emptyPositionNumber = positionCounter;

        safeCircle.circleTransform = null;
        safeCircle.circleLetter = null;
    }

    IEnumerator MoveCircleFromHolder()
    {

        float elapsed = 0.0f;
        // After the swap, each piece animates into the other's starting position and rotation.
        Vector3 pos1 = emptyCircle.circleTransform.position;
        Vector3 pos2 = circles[positionCounter].circleTransform.position;
        Quaternion rot1 = emptyCircle.circleTransform.rotation;
        Quaternion rot2 = circles[positionCounter].circleTransform.rotation;
        while (elapsed < moveTime)
        {
            elapsed += Time.deltaTime;
            // elapsed / moveTime can pass 1 on the last frame; Lerp clamps it, so both pieces
            // finish exactly on target.
            circles[positionCounter].circleTransform.position = Vector3.Lerp(pos2, pos1, elapsed / moveTime);
            circles[positionCounter].circleTransform.rotation = Quaternion.Lerp(rot2, rot1, elapsed / moveTime);
            emptyCircle.circleTransform.position = Vector3.Lerp(pos1, pos2, elapsed / moveTime);
            emptyCircle.circleTransform.rotation = Quaternion.Lerp(rot1, rot2, elapsed / moveTime);
            yield return null;
        }

        CheckIfWin();
    }

    IEnumerator RotateInnerCircle(float rotAnglex)
    {
        float elapsed = 0.0f;
        Quaternion startRot = middleCircle.transform.localRotation;
        // The target is relative to the current local rotation, so repeated presses accumulate.
        Quaternion endRot = startRot * Quaternion.Euler(0.0f, 0.0f, rotAnglex);
        while (elapsed < moveTime)
        {
            elapsed += Time.deltaTime;
            middleCircle.transform.localRotation = Quaternion.Lerp(startRot, endRot, elapsed / moveTime);
            yield return null;
        }
        canClick = true;
        InputManager.instance.EnableInputs();

    }

    void CheckIfWin()
    {
        for (int i = 0; i < circles.Length; i++)
        {
            // For example, letters C, A and T in array order give CAT.
            solution += circles[i].circleLetter;
        }

        if (solution == finalWord)
        {
            GameWon();
        }
        else
        {
            // On a win canClick stays false, which ends play; otherwise clicking resumes.
            canClick = true;
        }
        InputManager.instance.EnableInputs(); ;
        solution = "";
    }

    public void GameWon()
    {
        InputManager.instance.EnableInputs();
        completed.InvokeEvents();
        
        if (GetComponent<MinigameObject>()) 
            MinigameController.instance.SetEndFinish(GetComponent<MinigameObject>());
    }
    
    public override void MiniGameSkipped(string miniGameId)
    {
        base.MiniGameSkipped(miniGameId);
        MinigameController.instance.IsMiniGameActive();
    }
    
    /// <summary>
    /// Finishes only while MinigameController reports an active minigame, optionally firing
    /// completed first.
    /// </summary>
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
