/*
 * Lets the player lift a fuse out of a holder, drag it under the pointer and drop it on another
 * occupied holder, which swaps the two fuses; a drop anywhere else sends the fuse back. Each Pair
 * adds the values of the fuses in its two holders, shows the total, and fires onCorrect or onWrong
 * when it starts or stops matching correctSum. Pressed, Holding and Released share pickedFuse and
 * pickedFuseParent. canClick stays false from a press until the return animation ends and WinCheck
 * runs. When every pair matches, onFinish fires and the end is reported to MinigameController.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;

public class BgFuseBoxConnection : MiniGameInputController
{
    [Space]

    public FuseValue[] fuse;
    public Pair[] pair;

    [Space]

    public BgEventSystem onClick;
    public BgEventSystem onFuseSlide;
    public BgEventSystem onFinish;

    public bool canPlay = true;
    public float placeSpeed = 5f;
    public int addSortingOrder = 5;

    /// <summary>
    /// Setting true recalculates every pair, refreshing the sum texts and possibly firing onCorrect
    /// or onWrong; Start does no calculation of its own.
    /// </summary>
    public bool CanPlay
    {
        get
        {
            return canPlay;
        }
        set
        {
            canPlay = value;
            if(canPlay)
            {
                CalculateValues();
            }
        }
    }

    /// <summary>
    /// Distinct holders from all pairs, filled in Start. A holder shared by two pairs appears once,
    /// and only these count as press and drop targets.
    /// </summary>
    private List<Transform> fuseHolder;

    private Transform pickedFuse;
    private Transform pickedFuseParent;
    private Camera mainCam;

    /// <summary>
    /// False from a successful press until WinCheck finds an unmatched pair, which blocks new
    /// presses while a fuse is held or moving. After a win it stays false.
    /// </summary>
    private bool canClick = true;

    private void Start()
    {
        mainCam = Camera.main;
        fuseHolder = new List<Transform>();
        for (int i = 0; i < pair.Length; i++)
        {
            if (!fuseHolder.Contains(pair[i].fuseHolder1))
            {
                fuseHolder.Add(pair[i].fuseHolder1);
            }
            if (!fuseHolder.Contains(pair[i].fuseHolder2))
            {
                fuseHolder.Add(pair[i].fuseHolder2);
            }
        }
    }

    public override void OnEnable()
    {
        base.OnEnable();
        // Only when re-enabled mid-drag (press taken and a fuse still held) is the fuse put back
        // and the press released. Comparing pickedFuse with false uses Unity's object-to-bool
        // test, which is true for null or destroyed objects.
        if(canClick || pickedFuse == false)
        {
            return;
        }
        EnableGlow(false);
        pickedFuse.parent = pickedFuseParent;
        pickedFuse.localPosition = Vector3.zero;
        CalculateValues();
        pickedFuse = null;
        pickedFuseParent = null;
        canClick = true;
    }

    public override void Pressed(Vector3 position, RaycastHit2D hitObject)
    {
        base.Pressed(position, hitObject);
        if (!canPlay || !canClick)
        {
            return;
        }
        // The press is claimed first and released at the end if no listed holder was hit.
        canClick = false;
        for (int i = 0; i < fuseHolder.Count; i++)
        {
            if(fuseHolder[i] == hitObject.transform)
            {
                onClick.InvokeEvents();
                // Takes the holder's first child as the fuse, so the holder must have one.
                pickedFuse = fuseHolder[i].GetChild(0);
                SpriteRenderer spriteRenderer = pickedFuse.GetComponent<SpriteRenderer>();
                spriteRenderer.sortingOrder = spriteRenderer.sortingOrder + addSortingOrder;
                pickedFuseParent = pickedFuse.parent;
                // Moving the fuse up to the holder's parent lets it move freely and leaves the
                // holder empty, so CalculateValues drops that pair's sum. pickedFuseParent records
                // where to return it.
                pickedFuse.parent = pickedFuseParent.parent;
                EnableGlow(true);
                CalculateValues();
                return;
            }
        }
        canClick = true;
    }

    private void EnableGlow(bool val = true)
    {
        if (pickedFuse.childCount == 1)
        {
            pickedFuse.GetChild(0).gameObject.SetActive(val);
        }
    }

    public override void Holding(Vector3 position)
    {
        base.Holding(position);
        if(pickedFuse == null)
        {
            return;
        }
        Vector3 pos = mainCam.ScreenToWorldPoint(position);
        pos.z = pickedFuse.position.z;
        pickedFuse.position = pos;
    }

    public override void Released(Vector3 position, bool isClick, RaycastHit2D releasedObject)
    {
        base.Released(position, isClick, releasedObject);
        if(!canPlay || pickedFuse == null)
        {
            return;
        }
        // Input stays off until WinCheck runs at the end of GoToFreeHolder.
        InputManager.instance.DisableInputs();
        EnableGlow(false);
        onFuseSlide.InvokeEvents();
        // Dropping a fuse on its own holder counts as a miss, because lifting the fuse left that
        // holder empty.
        if (!releasedObject || !IsFuseHolder(releasedObject.collider.transform) || releasedObject.collider.transform.childCount == 0)
        {
            StartCoroutine(GoToFreeHolder(pickedFuse));
            pickedFuse = null;
            return;
        }
        Transform replace = releasedObject.collider.transform.GetChild(0);
        // For a swap, the dropped fuse takes the target holder and the displaced fuse is
        // unparented. GoToFreeHolder then moves the displaced fuse into the picked fuse's former
        // holder.
        pickedFuse.parent = replace.parent;
        replace.parent = null;
        CalculateValues();
        StartCoroutine(PlaceFuse(pickedFuse));
        SpriteRenderer pickedSprite = pickedFuse.GetComponent<SpriteRenderer>();
        // Sorting orders net out: the dropped fuse loses the boost it got on press, and the
        // displaced one gains it now and loses it in GoToFreeHolder.
        pickedSprite.sortingOrder = pickedSprite.sortingOrder - addSortingOrder;
        SpriteRenderer replaceSprite = replace.GetComponent<SpriteRenderer>();
        replaceSprite.sortingOrder = replaceSprite.sortingOrder + addSortingOrder;
        StartCoroutine(GoToFreeHolder(replace));
        pickedFuse = null;
    }

    private IEnumerator PlaceFuse(Transform fuse)
    {
        // Slides at placeSpeed local units per second: a distance of 2.5 at speed 5 takes 0.5 s. A
        // fuse already at the centre skips the loop, and Lerp clamps, so the last frame lands
        // exactly on zero.
        float time = Vector3.Distance(fuse.localPosition, Vector3.zero) / placeSpeed;
        float elapsed = 0;
        Vector3 start = fuse.localPosition;
        while (elapsed < time)
        {
            elapsed += Time.deltaTime;
            fuse.localPosition = Vector3.Lerp(start, Vector3.zero, elapsed / time);
            yield return null;
        }
    }
    private IEnumerator GoToFreeHolder(Transform fuse)
    {
        // Reparenting first makes the local position relative to the holder the last press took
        // the fuse from.
        fuse.parent = pickedFuseParent;
        float time = Vector3.Distance(fuse.localPosition, Vector3.zero) / placeSpeed;
        float elapsed = 0;
        Vector3 start = fuse.localPosition;
        while (elapsed < time)
        {
            elapsed += Time.deltaTime;
            fuse.localPosition = Vector3.Lerp(start, Vector3.zero, elapsed / time);
            yield return null;
        }
        CalculateValues();
        SpriteRenderer pickedSprite = fuse.GetComponent<SpriteRenderer>();
        pickedSprite.sortingOrder = pickedSprite.sortingOrder - addSortingOrder;
        // The win check runs only from here, so a swap waits for the displaced fuse to arrive.
        WinCheck();
    }

    private bool IsFuseHolder(Transform holder)
    {
        return fuseHolder.Contains(holder);
    }

    private void CalculateValues()
    {
        for (int i = 0; i < pair.Length; i++)
        {
            // Correctness is judged against the previous sum, so events fire only on changes. With
            // correctSum 7, going from 7 to 5 fires onWrong once, and going from 5 to 7 fires
            // onCorrect once. Before the first calculation currentSum is 0.
            bool hasBeenCorrect = pair[i].currentSum == pair[i].correctSum;
            pair[i].currentSum = GetFuseValue(pair[i].Fuse1) + GetFuseValue(pair[i].Fuse2);
            pair[i].sum.text = pair[i].currentSum.ToString();
            if(pair[i].correctSum == pair[i].currentSum)
            {
                if(!hasBeenCorrect)
                {
                    pair[i].onCorrect.InvokeEvents();
                }
            }
            else
            {
                if (hasBeenCorrect)
                {
                    pair[i].onWrong.InvokeEvents();
                }
            }
        }
    }

    private int GetFuseValue(Transform f)
    {
        for (int i = 0; i < fuse.Length; i++)
        {
            if(fuse[i].fuse == f)
            {
                return fuse[i].value;
            }
        }
        // An empty holder (null) or an unlisted fuse adds 0.
        return 0;
    }

    private void WinCheck()
    {
        for (int i = 0; i < pair.Length; i++)
        {
            if(pair[i].currentSum != pair[i].correctSum)
            {
                // Any unmatched pair gives control back to the player.
                canClick = true;
                InputManager.instance.EnableInputs();
                return;
            }
        }
        InputManager.instance.EnableInputs();
        onFinish.InvokeEvents();

        if (GetComponent<MinigameObject>())
            MinigameController.instance.SetEndFinish(GetComponent<MinigameObject>());
    }

    [System.Serializable]
    public struct Pair
    {
        public Transform fuseHolder1;
        public Transform fuseHolder2;
        public TextMeshProUGUI sum;
        public int correctSum;
        [Space]
        public BgEventSystem onCorrect;
        public BgEventSystem onWrong;

        public Transform Fuse1
        {
            get
            {
                if(fuseHolder1.childCount == 0)
                {
                    return null;
                }
                else
                {
                    return fuseHolder1.GetChild(0);
                }
            }
        }

        public Transform Fuse2
        {
            get
            {
                if (fuseHolder2.childCount == 0)
                {
                    return null;
                }
                else
                {
                    return fuseHolder2.GetChild(0);
                }
            }
        }

        [HideInInspector]
        public int currentSum;
    }

    [System.Serializable]
    public struct FuseValue
    {
        public Transform fuse;
        public int value;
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
                onFinish.InvokeEvents();
            }

            MinigameController.instance.Finish();
        }
    }

}
