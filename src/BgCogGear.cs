/*
 * Drives one gear of a gear-meshing puzzle. Trigger enter and exit keep a neighbours list and two
 * overlap counters: outerA for Rigidbody2D colliders, and innerA for "colliderHelper" colliders of
 * placed gears touched while this gear is being dragged. Rotation spreads by reference. A rotating
 * gear becomes the rotationGiver of placed idle neighbours, which copy its waver.addAngle negated,
 * so meshing gears turn in opposite directions. ChekStats, run repeatedly by mainScript, rebuilds
 * isRotating from the giver, placement, drag state and screw match, swaps the rotating and static
 * graphics, and can report a win to mainScript.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class BgCogGear : MiniGameInputController {

    public List<BgCogGear> neighbours = new List<BgCogGear>();
    public bool isRotating;
    public bool isPlaced;
    [HideInInspector]
    public bool isTouchingOutter;
    [HideInInspector]
    public bool isTouchingInner;
    [HideInInspector]
    public bool isMoving;

    /// <summary>
    /// The controller that moves this gear; it also receives the win and skip calls.
    /// </summary>
    public BgCogGearController mainScript;

    public bool neverMoves;
    public bool alwaysRotates;
    /// <summary>
    /// Its addAngle sign sets the spin direction. Each driven gear takes its giver's value times
    /// -1, so a chain starting at 5 runs 5, -5, 5.
    /// </summary>
    public BGWaver waver;
    public Transform targetScrew; 
    public CogType cogType;

    public Transform currentScrew;

    /// <summary>
    /// The gear currently driving this one; null when no neighbour drives it.
    /// </summary>
    public Transform rotationGiver;
    public BgCogGear rotationGiverScript;

    public Transform rotationGraphic;
    public Transform staticGraphic;

    public bool rotateWinCondition;

    /// <summary>
    /// A count above zero sets isTouchingInner, which the controller uses to refuse a drop onto a
    /// screw.
    /// </summary>
    public int innerA;
    /// <summary>
    /// Zero forces innerA to zero in several places and stops rotation in ChekStats.
    /// </summary>
    public int outerA;

    private void OnTriggerEnter2D(Collider2D col)
    { 
        // Colliders belonging to this gear's own hierarchy are ignored.
        if (!col.gameObject.transform.IsChildOf(gameObject.transform))
        {
            if (col.gameObject.name == "colliderHelper")
            {
                if (isMoving)
                {
                    // The helper's parent must carry a BgCogGear. Only helpers of placed gears,
                    // met while this gear is dragged, count as blocking overlap.
                    if (col.gameObject.transform.parent.GetComponent<BgCogGear>().isPlaced)
                    {
                        innerA += 1;
                    }
                }
            }

            if (col.gameObject.transform.GetComponent<Rigidbody2D>())
            {
                outerA += 1;
                // Only Rigidbody2D colliders that carry BgCogGear are added to neighbours;
                // duplicates are possible if the same gear enters twice.
                BgCogGear enteringGear = col.GetComponent<BgCogGear>();
                if (enteringGear != null)
                {
                    neighbours.Add(enteringGear);
                }
                // First adopt a rotating neighbour, then pass rotation on, then check again in
                // case the order of arrival left this gear undriven.
                CheckIfNeighbourRotating();
                TellNeighboursRotationObject();
                if (alwaysRotates)
                { 
                    TellNeighboursRotationObject();
                }
                CheckIfNeighbourRotating();
            }
        }
    }

    private void OnTriggerExit2D(Collider2D col)
    {
        if (!col.gameObject.transform.IsChildOf(gameObject.transform))
        {
            if (col.gameObject.name == "colliderHelper")
            {
                if (isMoving)
                {
                    if (col.gameObject.transform.parent.GetComponent<BgCogGear>().isPlaced)
                    {
                        innerA -= 1;
                        // Exits can outnumber counted entries, so the count is floored at zero.
                        if (innerA < 0)
                        {
                            innerA = 0;
                        }

                        if (outerA == 0)
                        {
                            innerA = 0;
                        }
                    }
                }
            }

            if (col.gameObject.transform.GetComponent<Rigidbody2D>())
            {
                 // Losing the driving gear stops this one. A later neighbour check can find a new
                 // giver.
                 if (col.gameObject.transform == rotationGiver)
                {
                    Debug.Log("Rotation giver je izasao iz triggera pa zato null");
                    rotationGiver = null;
                    rotationGiverScript = null;
                    isRotating = false;
                }
                outerA -= 1;

                // List.Remove drops only the first matching entry.
                neighbours.Remove(col.GetComponent<BgCogGear>());
            }
        }
    }

    /// <summary>
    /// An inspector-set rotationGiver is resolved here and spins the opposite way to it. NewStart
    /// repeats the same setup on demand.
    /// </summary>
    private void Start()
    {
        if(alwaysRotates)
        {
            isRotating = true;
        }

        if (rotationGiver != null)
        {
            rotationGiverScript = rotationGiver.GetComponent<BgCogGear>();
            waver.addAngle = (rotationGiverScript.waver.addAngle) * -1;
            isRotating = true;
        }
    }

    public void NewStart()
    {
        if (alwaysRotates)
        {
            isRotating = true;
        }

        if (rotationGiver != null)
        {
            rotationGiverScript = rotationGiver.GetComponent<BgCogGear>();
            waver.addAngle = (rotationGiverScript.waver.addAngle) * -1;
            isRotating = true;
        }
    }

    /// <summary>
    /// The checks run in order and later ones override earlier ones. Example: a giver that is
    /// rotating sets isRotating true, but a gear on the wrong screw is turned false by the screw
    /// checks further down.
    /// </summary>
    public void  ChekStats()
    {
        if (innerA < 0)
        {
            innerA = 0;
        }

        if (outerA == 0)
        {
            innerA = 0;
        }

        if (innerA > 0)
        {
            isTouchingInner = true;
        }
        else
        {
            isTouchingInner = false;
        }

        

        // Rotation is copied from the giver. A giver that is being dragged or has stopped is
        // unlinked instead.
        if (rotationGiver != null)
        {
            isRotating = rotationGiverScript.isRotating;
            if (rotationGiverScript.isMoving || !rotationGiverScript.isRotating)
            {
                Debug.Log("Rotation giver is moving or not rotating so its null.");
                rotationGiver = null;
                rotationGiverScript = null;
                isRotating = false;
            }
        }

        if (outerA <= 0)
        {
            isRotating = false;
        }

        if(isMoving)
        {  
            isRotating = false;
        }

        if(!isPlaced)
        {
            isRotating = false; 
        }

        // A gear named cog_11 rotates whenever it is placed on its target screw, even with no
        // giver or touching neighbours.
        if(isOnCorrectScrew() && isPlaced && gameObject.name.Equals("cog_11"))
        {
            isRotating = true;
        }

        // isOnCorrectScrew is also false when currentScrew is null, so a gear that is not on any
        // screw stops here.
        if(!isOnCorrectScrew())
        {
            Debug.Log("is on correct screw is false");
            isRotating = false;
        }

        if(currentScrew!= null && currentScrew.GetComponent<BgCog>().cogType != targetScrew.GetComponent<BgCog>().cogType)
        {
            Debug.Log("current and target screw not the same");
            isRotating = false;
        }

        SwitchRotStat();

        // A gear flagged rotateWinCondition ends the game as soon as it ends a pass rotating.
        if (isRotating && rotateWinCondition)
        {
            mainScript.GameWon();
        }
    }

    /// <summary>
    /// When rotation stops, the static graphic copies the angle of the rotating graphic's first
    /// child, so the gear freezes at its current pose instead of snapping. A rotating gear is
    /// marked not moving and passes rotation on.
    /// </summary>
    public void SwitchRotStat()
    {
        if (isRotating)
        {
            rotationGraphic.gameObject.SetActive(true);
            staticGraphic.gameObject.SetActive(false);
            isMoving = false;

            TellNeighboursRotationObject();

        }
        else
        {
            staticGraphic.transform.rotation = rotationGraphic.GetChild(0).transform.rotation;
            rotationGraphic.gameObject.SetActive(false);
            staticGraphic.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Parents the gear to the screw at local z 2 and records the screw. It then looks for a driver
    /// and passes rotation on in the same call.
    /// </summary>
    public void PlaceCogOnScrew(Transform screw)
    {
        gameObject.transform.SetParent(screw);
        gameObject.transform.localPosition = new Vector3(0, 0, 2);
        isPlaced = true;
        currentScrew = screw;


        if (outerA == 0)
        {
            innerA = 0;
        }

        CheckIfNeighbourRotating();
        TellNeighboursRotationObject();
    }

    /// <summary>
    /// Adopts the first rotating neighbour in list order, only when placed, undriven and not
    /// alwaysRotates. The return keeps a single giver per gear.
    /// </summary>
    public void CheckIfNeighbourRotating()
    {
        foreach(BgCogGear neighbour in neighbours)
        {
            if(neighbour.isRotating && isPlaced && rotationGiver == null && !alwaysRotates)
            {
                rotationGiver = neighbour.transform;
                rotationGiverScript = rotationGiver.GetComponent<BgCogGear>();
                waver.addAngle = (rotationGiverScript.waver.addAngle) * -1;
                isRotating = true;
                ChekStats();
                TellNeighboursRotationObject();

                return;
            }
        }
    }

    /// <summary>
    /// Depth-first spread. A neighbour is taken only if it is idle and undriven, and it is marked
    /// rotating before recursing, so the walk cannot loop back through it.
    /// </summary>
    public void TellNeighboursRotationObject() 
    {
        foreach (BgCogGear neighbour in neighbours)
        {
            //tell all neighbours that this is a Rotation Giver now only if this object is rotating
            if (neighbour.isPlaced && !neighbour.isRotating && neighbour.rotationGiver == null && isRotating)
            {
                neighbour.rotationGiver = gameObject.transform;
                neighbour.rotationGiverScript = gameObject.transform.GetComponent<BgCogGear>();
                neighbour.waver.addAngle = (neighbour.rotationGiverScript.waver.addAngle) * -1;
                neighbour.isRotating = true;
                neighbour.TellNeighboursRotationObject();
            }
        }
    }
    /// <summary>
    /// Stops only gears driven by this one, then continues down their chains. Gears driven by
    /// another giver keep turning.
    /// </summary>
    public void TellNeighboursRemoveObject()
    {
        foreach (BgCogGear neighbour in neighbours)
        {
            if (neighbour.isPlaced && neighbour.isRotating && neighbour.rotationGiver == gameObject.transform)
            {
                neighbour.rotationGiver = null;
                neighbour.rotationGiverScript = null;
                neighbour.isRotating = false;
                neighbour.TellNeighboursRemoveObject();
            }
        }
    }

    /// <summary>
    /// Hands placement to the controller, which drops this gear onto targetScrew.
    /// </summary>
    public void Skip()
    {
        mainScript.PositionGearsOnSkip(this, targetScrew);
    }

    /// <summary>
    /// Compares the CogType of the BgCog on the current and target screws, so both screws must
    /// carry a BgCog.
    /// </summary>
    public bool isOnCorrectScrew()
    {
        if (currentScrew != null)
        {
            if( currentScrew.GetComponent<BgCog>().cogType == targetScrew.GetComponent<BgCog>().cogType)
            {
                return true;
            }
            else
            {
                return false; 
            }
        }
        return false;
    }
}
