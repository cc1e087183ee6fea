/*
 * Routes presses on the four arrow objects to the matching direction move of the Hanoi mini-game;
 * presses on empty space or on any other object are ignored, and the mini-game itself decides
 * whether a move is allowed.
 */
using UnityEngine;

public class BgHanoiInputController : MiniGameInputController
{
    public BgHanoiMinigame hanoiMg;
    public GameObject leftArrow;
    public GameObject rightArrow;
    public GameObject downArrow;
    public GameObject upArrow;

    public override void Pressed(Vector3 position, RaycastHit2D hitObject)
    {
        base.Pressed(position, hitObject);
        if (!hitObject)
            return;

        if (hitObject.transform.gameObject == leftArrow)
        {
            hanoiMg.GoLeft();
        }
        else if (hitObject.transform.gameObject == rightArrow)
        {
            hanoiMg.GoRight();
        }
        else if (hitObject.transform.gameObject == upArrow)
        {
            hanoiMg.GoUp();
        }
        else if (hitObject.transform.gameObject == downArrow)
        {
            hanoiMg.GoDown();
        }
    }
}
