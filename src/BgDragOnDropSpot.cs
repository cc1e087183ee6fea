/*
 * Drag-and-drop minigame in which each Drag entry is an object that must be dropped once onto each
 * of its own drop spots. Pressed picks up a registered object, and Holding moves it with the
 * pointer. Released counts a hit on one of that object's unfinished drop spots, then always sends
 * the object back to its start. WinCheck ends the minigame once every Drag has all its spots done.
 * canClick stays false from a press until WinCheck, so only one object is dragged at a time.
 */
using UnityEngine;

public class BgDragOnDropSpot : MiniGameInputController
{
    [Space]
    public int addLayerOrderOnDrag;
    public Drag[] draggableObject;
    public BgEventSystem onComplete;
    public bool canPlay = true;

    private bool canClick = true;
    private bool isDragging;
    private Transform dragObj;
    /// <summary>
    /// Index into draggableObject of the object being dragged; meaningful only while isDragging is
    /// true.
    /// </summary>
    private int dragId;

    private Camera mainCam;

    public bool CanPlay
    {
        get => canPlay;
        set => canPlay = value;
    }

    void Start()
    {
        mainCam = Camera.main;
        for (int i = 0; i < draggableObject.Length; i++)
        {
            // Start positions are stored in local space, so Released restores each object relative
            // to its parent.
            draggableObject[i].startLocalPos = draggableObject[i].objToDrag.localPosition;
        }
    }

    /// <summary>
    /// Linear search by reference; returns -1 when the transform is not a registered object.
    /// </summary>
    private int DraggableObjId(Transform obj)
    {
        for (int i = 0; i < draggableObject.Length; i++)
        {
            if (draggableObject[i].objToDrag == obj) return i;
        }

        return -1;
    }

    public override void Pressed(Vector3 position, RaycastHit2D hitObject)
    {
        base.Pressed(position, hitObject);
        if (!canPlay || !canClick || !hitObject) return;
        canClick = false;

        dragId = DraggableObjId(hitObject.transform);
        if (dragId == -1)
        {
            // The press missed every registered object, so clicking is allowed again right away.
            canClick = true;
            return;
        }

        draggableObject[dragId].onDrag.InvokeEvents();
        dragObj = hitObject.transform;
        // The collider is off during the drag, so the release raycast can hit the drop spot
        // underneath; Released turns it back on.
        dragObj.GetComponent<Collider2D>().enabled = false;
        if (dragObj.GetComponent<SpriteRenderer>())
        {
            SpriteRenderer spriteRenderer = dragObj.GetComponent<SpriteRenderer>();
            // Lifts the sprite above others while dragged; Released subtracts the same amount.
            spriteRenderer.sortingOrder += addLayerOrderOnDrag;
        }
        isDragging = true;
    }

    public override void Holding(Vector3 position)
    {
        base.Holding(position);
        if (!isDragging) return;
        Vector3 pos = mainCam.ScreenToWorldPoint(position);
        pos.z = dragObj.position.z;
        dragObj.position = pos;
    }

    public override void Released(Vector3 position, bool isClick, RaycastHit2D releasedObject)
    {
        base.Released(position, isClick, releasedObject);
        if (!isDragging) return;
        isDragging = false;
        draggableObject[dragId].onRelease.InvokeEvents();
        dragObj.GetComponent<Collider2D>().enabled = true;
        for (int i = 0; i < draggableObject[dragId].dropSpot.Length; i++)
        {
            // Only the first unfinished spot matching the hit transform counts, and break keeps
            // one release from completing two entries.
            if (!draggableObject[dragId].dropSpot[i].IsCompleted && draggableObject[dragId].dropSpot[i].dropSpot == releasedObject.transform)
            {
                // Called through the array index, so the stored struct element itself is marked
                // completed.
                draggableObject[dragId].dropSpot[i].OnDrop();
                draggableObject[dragId].OnDrop();
                break;
            }
        }
        // The object goes back to its start on every release, whether the drop counted or not.
        dragObj.localPosition = draggableObject[dragId].startLocalPos;

        if (dragObj.GetComponent<SpriteRenderer>())
        {
            SpriteRenderer spriteRenderer = dragObj.GetComponent<SpriteRenderer>();
            spriteRenderer.sortingOrder -= addLayerOrderOnDrag;
        }

        WinCheck();
    }

    /// <summary>
    /// Any unfinished Drag re-enables clicking and returns. Otherwise canClick stays false,
    /// onComplete fires and MinigameController is told when a MinigameObject is present.
    /// </summary>
    private void WinCheck()
    {
        for (int i = 0; i < draggableObject.Length; i++)
        {
            if (!draggableObject[i].IsCompleted)
            {
                canClick = true;
                return;
            }
        }

        onComplete.InvokeEvents();
        if (GetComponent<MinigameObject>()) MinigameController.instance.SetEndFinish(GetComponent<MinigameObject>());
    }

    public override void MiniGameSkipped(string miniGameId)
    {
        base.MiniGameSkipped(miniGameId);
        MinigameController.instance.IsMiniGameActive();
    }

    public void FinishMinigame(bool includeEvents)
    {
        if(MinigameController.instance.IsMiniGameActive())
        {
            if(includeEvents) onComplete.InvokeEvents();
            MinigameController.instance.Finish();
        }
    }

    /// <summary>
    /// One drop target of a Drag. IsCompleted turns true on its first counted drop, and Released
    /// then skips it.
    /// </summary>
    [System.Serializable]
    public struct DraggableObject
    {
        public Transform dropSpot;

        [SerializeField] private BgEvent[] onDrop;

        [HideInInspector]
        public bool IsCompleted { get; private set; }

        public void OnDrop()
        {
            IsCompleted = true;
            BgEventController.Instance.InvokeEvents(onDrop);
        }
    }


    [System.Serializable]
    public class Drag
    {
        public Transform objToDrag;
        public DraggableObject[] dropSpot;
        [Space]
        public BgEventSystem onDrag;
        public BgEventSystem onRelease;
        [SerializeField] private BgEventSystem onComplete;

        [HideInInspector]
        public Vector3 startLocalPos;
        private int dropAmount;

        public void OnDrop()
        {
            dropAmount++;
            if (IsCompleted)
            {
                onComplete.InvokeEvents();
            }
        }

        /// <summary>
        /// Each spot completes at most once, so dropAmount never exceeds the spot count. For
        /// example, with three spots the third counted drop makes dropAmount 3 and fires
        /// onComplete. A Drag with no spots counts as completed from the start.
        /// </summary>
        public bool IsCompleted => dropSpot.Length == dropAmount;
    }
}
