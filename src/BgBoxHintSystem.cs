/*
 * Points the hint hand at the arrow that turns a box toward a requested side. CheckIfOnRightSide
 * records the target and, after the frame ends, finds which side object is active. If that side is
 * not the target, it stops the current hint. A frame later, ChoseSide compares the distance each
 * way round the ring and shows the matching arrow.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BgBoxHintSystem : MonoBehaviour
{

    [ReadOnly]
    public int currentSideID;
    [ReadOnly]
    public int targetedSideID;
    
    [Space(10f)]
    public List<BoxSide> boxSides;

    public void CheckIfOnRightSide(int sideID)
    {
        // Stored before the coroutine starts, because ChoseSide reads it rather than the argument.
        targetedSideID = sideID;
        
        StartCoroutine(ILateCheck(sideID));
    }

    private IEnumerator ILateCheck(int sideID)
    {
        yield return new WaitForEndOfFrame();
        
        for (int i = 0; i < boxSides.Count; i++)
        {
            if (boxSides[i].boxSide.activeSelf)
            {
                boxSides[i].isActive = true;
                // currentSideID is 1-based. If several sides are active the last one wins, and if
                // none is, it keeps its previous value.
                currentSideID = i + 1;
            }
            else
            {
                boxSides[i].isActive = false;
            }
        }
        
        yield return new WaitForEndOfFrame();
        if (currentSideID != sideID)
        {
            StartCoroutine("HintAction");
        }
    }

    IEnumerator HintAction()
    {
        
        HintHandController.instance.StopHint();
        yield return new WaitForEndOfFrame();
        ChoseSide();
    }

    void ChoseSide()
    {
        int rightSide = 0;
        int leftSide = 0;
        
        // Distances are counted around a ring of boxSides.Count sides. For example, with 4 sides,
        // current 2 and target 1, rightSide = 1 and leftSide = 4 - 2 + 1 = 3, so leftSide is
        // larger and the LEFT arrow is shown. Equal distances pick RIGHT.
        if (currentSideID > targetedSideID)
            rightSide = (currentSideID - targetedSideID);
        else if (currentSideID < targetedSideID)
            rightSide = (currentSideID) + (boxSides.Count - targetedSideID);

        if (currentSideID < targetedSideID)
            leftSide = targetedSideID - currentSideID;
        else if (currentSideID > targetedSideID)
            leftSide = boxSides.Count - currentSideID + targetedSideID;

        if (leftSide > rightSide)
        {
            // A side with one arrow shows it whatever its direction. With several arrows, the
            // first one in the wanted direction is used, and none is shown if no arrow matches.
            if (boxSides[currentSideID - 1].arrows.Count > 1)
            {
                for (int i = 0; i < boxSides[currentSideID - 1].arrows.Count; i++)
                {
                    if(boxSides[currentSideID-1].arrows[i].arrowDirection == ArrowSides.ArrowDirection.LEFT)
                    {
                        HintHandController.instance.ShowPointerClickOnPosition(boxSides[currentSideID - 1].arrows[i].arrow);
                        return;
                    }
                }
            }
            else
            {
                HintHandController.instance.ShowPointerClickOnPosition(boxSides[currentSideID - 1].arrows[0].arrow);
            }
        }
        else if(leftSide <= rightSide)
        {
            if (boxSides[currentSideID-1].arrows.Count > 1)
            {
                for (int i = 0; i < boxSides[currentSideID - 1].arrows.Count; i++)
                {
                    if(boxSides[currentSideID-1].arrows[i].arrowDirection == ArrowSides.ArrowDirection.RIGHT)
                    {
                        HintHandController.instance.ShowPointerClickOnPosition(boxSides[currentSideID - 1].arrows[i].arrow);
                        return;
                    }
                }
            }
            else
            {
                HintHandController.instance.ShowPointerClickOnPosition(boxSides[currentSideID - 1].arrows[0].arrow);
            }
        }
    }
}

[System.Serializable]
public class BoxSide
{
    [Header("********************************")]
    public bool isActive;

    [Space]
    public int sideID;
    public GameObject boxSide;
    
    [Space(5f)]
    public List<ArrowSides> arrows;
}

[System.Serializable]
public class ArrowSides
{
    public ArrowDirection arrowDirection;
    public GameObject arrow;
    
    public enum ArrowDirection { LEFT, RIGHT };
}
