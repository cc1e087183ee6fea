/*
 * Runs a symbol lock puzzle. Each symbol has one button that turns its pieces about their own
 * centers by angleToRotateSelf and another that turns the whole symbol by angleToRotateCircle. The
 * merge button slides every unsolved symbol's pieces to their local origin, tests the angles, and
 * slides the unsolved ones back. canClick together with InputManager keeps one animation running
 * at a time, and once every symbol is correct WinCheck plays the finish reactions and onFinish.
 */
using System.Collections;
using EasyButtons;
using UnityEngine;
using UnityEngine.Events;

public class BgPuzzleLock : MiniGameInputController
{
    [System.Serializable]
    public struct SymbolPiece
    {
        public Transform piece;
        /// <summary>
        /// Filled by Start; this is the spot the merge returns the piece to.
        /// </summary>
        public Vector3 startLocalPos;
        public float correctAngle;
    }
    [System.Serializable]
    public struct Symbol
    {
        public GameObject rotateAroundSelfBtn;
        public GameObject rotateCircleBtn;
        [Space]
        public GameObject symbolToRotate;
        public float correctAngle;
        public SymbolPiece[] piece;
        public BgEventSystem onCorrect;
        /// <summary>
        /// Set by the merge. Once true, the symbol ignores rotate presses and its pieces stay at
        /// the merged position.
        /// </summary>
        [HideInInspector]
        public bool isCorrect;
    }
    public bool canPlay;
    [Space]
    public float angleToRotateCircle = 60;
    public float timeToRotateCircle;
    [Space]
    public float angleToRotateSelf = 45;
    public float timeToRotateSelf;

    bool canClick = true;
    [Space]
    public GameObject buttonMergeAll;
    public float timeToMerge;
    public float mergeButtonAngleRotation = 90;


    [Space]
    public Symbol[] symbol;




    [Space]
    public string[] reactionOnFinish;

    [Space]
    public BgEventSystem onClick;
    public BgEventSystem onMergePress;
    public BgEventSystem onRotateCirclePress;
    public BgEventSystem onRotateSelfPress;
    public BgEventSystem onFinish;

    public bool CanPlay
    {
        set
        {
            canPlay = value;
        }
        get
        {
            return canPlay;
        }
    }

    private void Start()
    {
        for (int i = 0; i < symbol.Length; i++)
        {
            for (int j = 0; j < symbol[i].piece.Length; j++)
            {
                // Assigning through symbol[i].piece[j] changes the stored structs because array
                // elements are variables, not copies.
                symbol[i].piece[j].startLocalPos = symbol[i].piece[j].piece.transform.localPosition;
            }
        }
    }


    /// <summary>
    /// Returns the index of the symbol that owns obj as either of its buttons, or -1.
    /// </summary>
    int GetSymbolId(GameObject obj)
    {
        for (int i = 0; i < symbol.Length; i++)
        {
            if ((symbol[i].rotateAroundSelfBtn == obj) || (symbol[i].rotateCircleBtn == obj))
                return i;
        }

        return -1;
    }

    public override void Pressed(Vector3 position, RaycastHit2D hitObject)
    {
        // When play is off, the press is dropped before base.Pressed, so the base class never sees
        // it.
        if (!canPlay || hitObject.transform == null)
        {
            return;
        }

        base.Pressed(position, hitObject);

        int symId = GetSymbolId(hitObject.transform.gameObject);
        if (symId == -1)
        {
            if (hitObject.transform.gameObject == buttonMergeAll)
            {
                onClick.InvokeEvents();
                Merge();
            }
            return;
        }
        onClick.InvokeEvents();
        if (symbol[symId].rotateAroundSelfBtn == hitObject.transform.gameObject)
        {
            //rotate Objects
            RotateSelf(symId);
        }
        else
        {
            RotateCircle(symId);
        }


    }


    void RotateSelf(int id)
    {
        if (!canClick)
            return;
        if (symbol[id].isCorrect)
            return;
        InputManager.instance.DisableInputs();
        canClick = false;
        onRotateSelfPress.InvokeEvents();
        StartCoroutine(RotateSelfCo(id));
    }


    IEnumerator RotateSelfCo(int id)
    {
        float elapsed = 0;
        Quaternion[] startRot = new Quaternion[symbol[id].piece.Length];
        Quaternion[] endRot = new Quaternion[symbol[id].piece.Length];
        for (int i = 0; i < startRot.Length; i++)
        {
            startRot[i] = symbol[id].piece[i].piece.transform.rotation;
            // Each piece turns by the same step relative to its current rotation.
            endRot[i] = startRot[i] * Quaternion.Euler(0, 0, angleToRotateSelf);
        }

        // Quaternion.Lerp clamps the factor to 0..1, so the last frame lands exactly on endRot
        // even when elapsed overshoots.
        while (elapsed < timeToRotateSelf)
        {
            elapsed += Time.deltaTime;
            for (int i = 0; i < startRot.Length; i++)
            {
                symbol[id].piece[i].piece.transform.rotation = Quaternion.Lerp(startRot[i], endRot[i], elapsed / timeToRotateSelf);
            }
            yield return null;
        }

        canClick = true;
        InputManager.instance.EnableInputs();
    }

    void RotateCircle(int id)
    {
        if (!canClick)
            return;
        if (symbol[id].isCorrect)
            return;
        InputManager.instance.DisableInputs();
        canClick = false;
        onRotateCirclePress.InvokeEvents();
        StartCoroutine(RotateCircleCo(id));
    }


    IEnumerator RotateCircleCo(int id)
    {
        float elapsed = 0;
        Quaternion startRot = symbol[id].symbolToRotate.transform.rotation;
        // Example: with 60 degrees, three presses from 0 bring the symbol to 180.
        Quaternion endRot = startRot * Quaternion.Euler(0, 0, angleToRotateCircle);
        while (elapsed < timeToRotateCircle)
        {
            elapsed += Time.deltaTime;
            symbol[id].symbolToRotate.transform.rotation = Quaternion.Lerp(startRot, endRot, elapsed / timeToRotateCircle);
            yield return null;
        }
        canClick = true;
        InputManager.instance.EnableInputs();
    }

    void Merge()
    {
        if (!canClick)
            return;

        onMergePress.InvokeEvents();
        InputManager.instance.DisableInputs();
        canClick = false;
        StartCoroutine(MergeCo());
    }


    IEnumerator MergeCo()
    {
        float elapsed = 0;
        Quaternion mergeStartRot = buttonMergeAll.transform.localRotation;
        Quaternion mergeEndRot = mergeStartRot * Quaternion.Euler(0, 0, mergeButtonAngleRotation);
        while (elapsed < timeToMerge)
        {
            elapsed += Time.deltaTime;
            buttonMergeAll.transform.localRotation = Quaternion.Lerp(mergeStartRot, mergeEndRot, elapsed / timeToMerge);

            for (int i = 0; i < symbol.Length; i++)
            {
                if (!symbol[i].isCorrect)
                {
                    for (int j = 0; j < symbol[i].piece.Length; j++)
                    {
                        // Unsolved pieces slide from their recorded start to the local origin over
                        // timeToMerge, while solved symbols stay where they are.
                        symbol[i].piece[j].piece.transform.localPosition = Vector3.Lerp(symbol[i].piece[j].startLocalPos, Vector3.zero, elapsed / timeToMerge);
                    }
                }
            }


            yield return null;
        }
        for (int i = 0; i < symbol.Length; i++)
        {
            if (!symbol[i].isCorrect)
            {
                // The local Z angle is rounded to a whole degree and taken mod 360, so 359.7
                // becomes 360 and then 0. It is compared exactly with correctAngle, so
                // correctAngle must be a whole number from 0 to 359. Only piece 0's own angle is
                // tested; the other pieces turn by the same step in RotateSelfCo.
                if (Mathf.RoundToInt(symbol[i].symbolToRotate.transform.localRotation.eulerAngles.z) % 360 == symbol[i].correctAngle)
                {
                    if (Mathf.RoundToInt(symbol[i].piece[0].piece.localRotation.eulerAngles.z) % 360 == symbol[i].piece[0].correctAngle)
                    {
                        symbol[i].isCorrect = true;
                        symbol[i].onCorrect.InvokeEvents();
                    }
                }

            }
        }
        // Holds the merged pose briefly before the pieces separate again.
        yield return new WaitForSeconds(0.25f);



        elapsed = 0;
        while (elapsed < timeToMerge)
        {
            elapsed += Time.deltaTime;
            buttonMergeAll.transform.localRotation = Quaternion.Lerp(mergeEndRot, mergeStartRot, elapsed / timeToMerge);

            for (int i = 0; i < symbol.Length; i++)
            {
                if (!symbol[i].isCorrect)
                {
                    for (int j = 0; j < symbol[i].piece.Length; j++)
                    {
                        symbol[i].piece[j].piece.transform.localPosition = Vector3.Lerp(Vector3.zero, symbol[i].piece[j].startLocalPos, elapsed / timeToMerge);
                    }
                }
            }

            yield return null;
        }
        WinCheck();
    }


    /// <summary>
    /// If any symbol is unsolved, input is reopened and play continues. After a win, canClick stays
    /// false, so no further rotation or merge starts.
    /// </summary>
    void WinCheck()
    {
        for(int i = 0; i < symbol.Length; i++)
        {
            if (!symbol[i].isCorrect)
            {
                canClick = true;
                InputManager.instance.EnableInputs();
                return;
            }
        }

        for(int i = 0; i < reactionOnFinish.Length; i++)
        {
            ReactionController.instance.InvokeReaction(reactionOnFinish[i], ReactionObject.CompletionType.Normal);
        }


        onFinish.InvokeEvents();
        InputManager.instance.EnableInputs();
    }




    public override void MiniGameSkipped(string miniGameId)
    {
        base.MiniGameSkipped(miniGameId);
        MinigameController.instance.IsMiniGameActive();
    }



    /// <summary>
    /// Ends the game from outside through MinigameController when a game is active, firing onFinish
    /// first if includeEvents is set.
    /// </summary>
    public void FinishMinigame(bool includeEvents)
    {
        if (MinigameController.instance.IsMiniGameActive())
        {
            if (includeEvents)
            {
                onFinish.InvokeEvents();
            }

            MinigameController.instance.Finish();
        }
    }
}
