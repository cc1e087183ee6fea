/*
 * Tracks how much of a sprite's mask has been erased, and fills the sprite with mask stamps row by
 * row. SetupMask picks the mask prefab from the current interactable action, finds the holder,
 * sets the removal target and reads the sprite's corners. CreateMask then sweeps a temporary brush
 * across each row from the top-left corner and stamps mask instances into the holder, one row
 * lower each pass. Released compares the holder's remaining children with the target, then fades
 * the chunks, allows clicking and fires the finish event. OnEnable collects the holder's
 * colliders, and SetMaskColliders toggles them at the end of the frame.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BgCreateMask : MiniGameInputController
{
    public bool inScene;
    public GameObject maskHolder;
    public List<GameObject> chunks = new List<GameObject>();

    [ReadOnly] public bool createMask;
    
    GameObject maskInstance;
    [ReadOnly] public GameObject maskPrefab;

    /// <summary>
    /// The threshold is applied with integer division. With 37 masks at 90, neededToBeRemoved is
    /// 3330/100 = 33, so the mask counts as clean once 4 or fewer children remain.
    /// </summary>
    [RangeAttribute(80, 100)] public int finishPercentage = 90;
    [ReadOnly] public int numberOfMasks = 0;
    [ReadOnly] public int neededToBeRemoved = 0;

    public BgEventSystem onFinishEvent;

    [ReadOnly]
    public List<Collider2D> maskColliders = new List<Collider2D>();
    [HideInInspector] 
    public bool canClick = false;

    Vector3 mousePos = Vector3.zero;

    Vector2 xyMax;
    Vector2 xyMin;

    Vector2 point_1;
    Vector2 point_2;
    Vector2 point_3;
    Vector2 point_4;
    GameObject brush;

    public float brushSize = 1f;
    float speed = .3f;

    float nextRowDistance = 0.2f;
    public float rowSpacing;
    /// <summary>
    /// Row index of the current sweep, reset to 0 by CreateMask; each row sits multiplyer *
    /// nextRowDistance * brushSize below the top edge.
    /// </summary>
    int multiplyer;

    Coroutine maskPrinting;

    public override void OnEnable()
    {
        base.OnEnable();
        canClick = false;
        if (maskHolder != null)
        {
            // Holder colliders start disabled and are stored so SetMaskColliders can switch them
            // on later.
            if (maskHolder.transform.childCount > 0 && maskHolder.transform.GetComponentInChildren<Collider2D>())
            {
                for (int i = 0; i < maskHolder.transform.childCount; i++)
                {
                    if (maskHolder.transform.GetChild(i).GetComponent<Collider2D>())
                    {
                        maskHolder.transform.GetChild(i).GetComponent<Collider2D>().enabled = false;
                        maskColliders.Add(maskHolder.transform.GetChild(i).GetComponent<Collider2D>());
                    }
                }
            }

            if (chunks.Count > 0)
            {
                foreach (var item in chunks)
                {
                    // Chunks go on the scene or zoom-zone erase layer, depending on inScene.
                    if (inScene)
                    {
                        item.layer = LayerMask.NameToLayer("EraseMask_Scene");
                    }
                    else
                    {
                        item.layer = LayerMask.NameToLayer("EraseMask_ZZ");
                    }
                }
            }
        }
    }

    public void SetMaskColliders(bool state)
    {
        if (gameObject.activeInHierarchy)
        {
            StartCoroutine(LateSetMaskColliders(state));
        }
    }

    IEnumerator LateSetMaskColliders(bool state)
    {
        // The change is deferred to the end of the current frame; destroyed or null entries are
        // skipped.
        yield return new WaitForEndOfFrame();
        if (maskHolder != null && maskHolder.transform.childCount > 0)
        {
            foreach (var item in maskColliders)
            {
                if (item != null)
                {
                    item.enabled = state;
                }
            }
        }
    }

    public override void Pressed(Vector3 position, RaycastHit2D hitObject)
    {
        base.Pressed(position, hitObject);
    }

    public override void Holding(Vector3 position)
    {
        base.Holding(position);
    }

    public override void Released(Vector3 position, bool isClick, RaycastHit2D releasedObject)
    {
        base.Released(position, isClick, releasedObject);

        // If no holder is set, the first child becomes the holder, the same fallback SetupMask
        // uses.
        if (maskHolder == null)
        {
            if (transform.childCount > 0)
            {
                maskHolder = transform.GetChild(0).gameObject;
            }
        }

        // Zero means not yet counted, so the first call with a non-empty holder fixes the
        // baseline, and later erasures only reduce childCount.
        if (numberOfMasks == 0)
        {
            numberOfMasks = maskHolder.transform.childCount;
        }

        if (neededToBeRemoved == 0)
        {
            neededToBeRemoved = (numberOfMasks * finishPercentage) / 100;
        }

        ChencIfClean();
    }

    void ChencIfClean()
    {
        if (maskHolder != null && maskHolder.transform.childCount <= numberOfMasks - neededToBeRemoved)
        {
            FadeOutRemainingChunks();
            canClick = true;
            onFinishEvent.InvokeEvents();
        }
    }

    void FadeOutRemainingChunks()
    {
        if (chunks.Count > 0)
        {
            foreach (var item in chunks)
            {
                if (item.GetComponent<BgSpriteFader>())
                {
                    item.GetComponent<BgSpriteFader>().FadeOut(true);
                }
            }
        }
    }

    RaycastHit2D RaycastCollider2d(Vector3 pos)
    {
        return Physics2D.Raycast(Camera.main.ScreenToWorldPoint(pos), Vector2.zero);
    }

    RaycastHit2D RaycastCollider2dNoCAM(Vector3 pos)
    {
        // Casting with a zero direction tests only the point itself. The plain hit is returned
        // unless a hit whose object name equals this object's name is found among all hits.
        RaycastHit2D hit = Physics2D.Raycast(pos, Vector2.zero);
        RaycastHit2D[] hits = Physics2D.RaycastAll(pos, Vector2.zero);

        foreach (RaycastHit2D item in hits)
        {
            if (item.collider.gameObject.name.Equals(this.gameObject.name))
            {
                hit = item;
                break;
            }
        }

        return hit;
    }

    public void SetupMask()
    { 
        // A prefab is picked only while none is set, so the first action's prefab is kept on later
        // calls. An action other than the four listed leaves it null.
        if (null == maskPrefab && BgInteractableController.instance != null)
        {
            if (BgInteractableController.instance.currentAction == InteractableAction.BRUSH)
            {
                maskPrefab = BgInteractableController.instance.erasingBrushMaksprefab;
            }
            else if (BgInteractableController.instance.currentAction == InteractableAction.PAINT)
            {
                maskPrefab = BgInteractableController.instance.erasingPaintMaskprefab;
            }
            else if (BgInteractableController.instance.currentAction == InteractableAction.VACUUM)
            {
                maskPrefab = BgInteractableController.instance.erasingVacuumMaksprefab;
            }
            else if (BgInteractableController.instance.currentAction == InteractableAction.LEAFBLOWER)
            {
                maskPrefab = BgInteractableController.instance.erasingLeavesMaskprefab;
            }
        }

        if (maskHolder == null)
        {
            if (transform.childCount > 0)
            {
                maskHolder = transform.GetChild(0).gameObject;
            }
        }

        if (numberOfMasks == 0)
        {
            numberOfMasks = maskHolder.transform.childCount;
        }

        if (neededToBeRemoved == 0)
        {
            neededToBeRemoved = (numberOfMasks * finishPercentage) / 100;
        }
        
        // Without a SpriteRenderer the corners stay at their previous values, zero at first, and
        // the sweep covers no area.
        if (GetComponent<SpriteRenderer>())
        {
            xyMax = GetComponent<SpriteRenderer>().bounds.max;
            xyMin = GetComponent<SpriteRenderer>().bounds.min;

            #region CornerOfSprite
            //___1--------2
            //___|        |
            //___|        |
            //___|        |
            //___|        |
            //___3--------4
            #endregion

            point_1 = new Vector2(xyMin.x, xyMax.y);
            point_2 = new Vector2(xyMax.x, xyMax.y);
            point_3 = new Vector2(xyMin.x, xyMin.y);
            point_4 = new Vector2(xyMax.x, xyMin.y);
        }
    }



    public void CanMask(bool state)
    {

        createMask = state;
    }

    public void CreateMask()
    {
        if (!gameObject.activeInHierarchy)
        {
            return; // cannot start coroutines if object is not active
        }

        brush = new GameObject("Brush");
        multiplyer = 0;

        // This object's collider must be on for PrintMask's raycasts to find it under the brush.
        if (GetComponent<Collider2D>())
        {
            GetComponent<Collider2D>().enabled = true;
        }

        maskPrinting = StartCoroutine(CreateMaskCO());
    }

    IEnumerator CreateMaskCO()
    {
        // The z of -6 does not affect the raycasts, which take the position as a Vector2.
        brush.transform.position = new Vector3(point_1.x, point_1.y, -6f);
        Vector3 tempBrushPos = brush.transform.position;

        float time = 0.0f;
        float duration = 1.0f;
        while (time < duration)
        {
            // The speed scale makes one row take about 1/0.3, about 3.3 seconds.
            time += Time.deltaTime * speed;
            brush.transform.position = Vector2.Lerp(point_1 + new Vector2(0, multiplyer*(-nextRowDistance * brushSize)), point_2 + new Vector2(0, multiplyer * (-nextRowDistance * brushSize)), time / duration);
            // The Vector2 from Lerp sets z to 0, so -6 is restored here.
            brush.transform.position = new Vector3(brush.transform.position.x, brush.transform.position.y, -6);
            // A stamp is printed each time the brush has moved more than rowSpacing (0.1 after
            // Start) from the last stamp position.
            if (Vector3.Distance(brush.transform.position, tempBrushPos) > rowSpacing)
            {
                tempBrushPos = brush.transform.position;
                PrintMask();
            }
            yield return new WaitForEndOfFrame();
        }

        // Each row is its own coroutine. While the row is not yet below the bottom edge, a last
        // stamp goes at the row end, and the next row starts one step lower; maskPrinting always
        // points to the latest row, which StopMaskPrinting stops.
        if (brush.transform.position.y >= point_4.y)
        {
            PrintMask();
            multiplyer++;
            maskPrinting = StartCoroutine(CreateMaskCO());

        }
        else if (brush != null)
        {
            Destroy(brush);
        }
    }

    public void StopMaskPrinting()
    {
        if (maskPrinting != null)
        {
            StopCoroutine(maskPrinting);
        }
    }

    void PrintMask()
    {
        // Stamps land only where a collider on an object named like this one lies under the brush,
        // so rows extending past the sprite's shape print nothing there.
        if (RaycastCollider2dNoCAM(brush.transform.position).collider != null && RaycastCollider2dNoCAM(brush.transform.position).collider.gameObject.name.Equals(this.gameObject.name))
        {
            mousePos = new Vector3(RaycastCollider2dNoCAM(brush.transform.position).point.x, RaycastCollider2dNoCAM(brush.transform.position).point.y, 0);

            if (maskPrefab != null)
            {
                maskInstance = Instantiate(maskPrefab, mousePos, Quaternion.identity);
                // Stamps use the zoom-zone layer and a z of -6 while a zoom zone is open,
                // otherwise the scene layer and a z of -0.1.
                if (ZoomZoneController.instance.isSomethingOpened())
                {
                    maskInstance.layer = LayerMask.NameToLayer("EraseMask_ZZ");
                }
                else
                {
                    maskInstance.layer = LayerMask.NameToLayer("EraseMask_Scene");
                }

                // brushSize scales the prefab's own scale on all three axes.
                maskInstance.transform.localScale = new Vector3(maskInstance.transform.localScale.x * brushSize, maskInstance.transform.localScale.y * brushSize, maskInstance.transform.localScale.z * brushSize);
                if (maskHolder != null)
                {
                    maskInstance.transform.SetParent(maskHolder.transform);
                    if (ZoomZoneController.instance.isSomethingOpened())
                    {
                        maskInstance.transform.position = new Vector3(maskInstance.transform.position.x, maskInstance.transform.position.y, -6);
                    }
                    else
                    {
                        maskInstance.transform.position = new Vector3(maskInstance.transform.position.x, maskInstance.transform.position.y, -.1f);
                    }

                    maskInstance.name = maskPrefab.name + maskInstance.transform.GetSiblingIndex().ToString(); // setting name here cause prefab clone need to be placed in hierarchy first !
                }
                else
                {
                    Debug.LogError("Eresing sprite doestn have child game object");
                }
            }
            else
            {
                Debug.LogError("Missing mask reference object!");
            }
        }
    }

    void Start()
    {
        // These values override the inspector values once at startup, after the first OnEnable.
        brushSize = 1;
        rowSpacing = .1f;
    }
}
