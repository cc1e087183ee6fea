/*
 * Runs a maze game in which the player clicks magnets and the ball glides toward the clicked
 * magnet. Pressed accepts only magnets under magnetParentObject and starts the moveTowardsMagnet
 * coroutine, which stops any earlier move. OnTriggerEnter2D handles three kinds of contact.
 * Hitting the labyrinth wall sends the ball back to its last spawn point. Reaching a checkpoint
 * moves that spawn point. Reaching the finish point wins the game and locks further clicks.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BgMagnetBall : MiniGameInputController
{
    public bool canPlay;
    public GameObject checkPointsParentObject;
    public GameObject finishPoint;


    /// <summary>
    /// Kept in the ball's local space (its parent's coordinates) because it is reapplied through
    /// localPosition.
    /// </summary>
    private Vector3 spawnLocation;
    public PolygonCollider2D labyrinth;
    public Transform magnetParentObject;
    private GameObject activeMagnet;


    public float moveSpeed;
    private float distance;
    private Coroutine moving;

    private bool canClick = true;

    public BgEventSystem completed;

    public BgEventSystem startedMoving, stoppedMoving;


    public BgEventSystem hitEdge;
    public BgEventSystem magnetClick;

    public bool CanPlay
    {
        get
        {
            return canPlay;
        }

        set
        {
            canPlay = value;
        }
    }

    public void Start()
    {
        // The starting position is the first respawn point until a checkpoint replaces it.
        spawnLocation = gameObject.transform.localPosition;
    }


    public override void Pressed(Vector3 position, RaycastHit2D hitObject)
    {
        base.Pressed(position, hitObject);

        if (!canClick || !canPlay || hitObject.collider == null)
            return;
        // Clicking the magnet the ball is already heading to does nothing until a wall hit clears
        // activeMagnet.
        if (hitObject.collider.gameObject == activeMagnet)
            return;
        if (hitObject.collider.gameObject.transform.IsChildOf(magnetParentObject))
        {
            // Stops the previous move so two coroutines never pull the ball at once.
            StopAllCoroutines();
            activeMagnet = hitObject.collider.gameObject;
            magnetClick.InvokeEvents();
            if (activeMagnet.transform.GetComponent<Animation>())
            {
                activeMagnet.transform.GetComponent<Animation>().Play();
            }
            stoppedMoving.InvokeEvents();
            startedMoving.InvokeEvents();
            activeMagnet = hitObject.collider.gameObject;

            moving = StartCoroutine(moveTowardsMagnet());
        }
    }

    IEnumerator moveTowardsMagnet()
    {
        // Travel time is distance divided by speed, e.g. 6 units at moveSpeed 2 takes 3 seconds.
        // At zero distance the time is 0 and the loop never runs.
        float distance = Vector3.Distance(gameObject.transform.position, activeMagnet.transform.position);
        Vector3 ballCurrentPos = gameObject.transform.position;
        float time = distance / moveSpeed;
        float elapsed = 0f;
        while (elapsed < time)
        {
            elapsed += Time.deltaTime;
            // The target is read every frame, so the ball follows the magnet if it moves. Lerp
            // clamps the ratio at 1 when the last frame overshoots the time.
            gameObject.transform.position = Vector3.Lerp(ballCurrentPos, activeMagnet.transform.position, elapsed / time);
            yield return null;
        }
    }


    private void OnTriggerEnter2D(Collider2D col)
    {
        Debug.Log("Trigger enter");
        if (col.gameObject == labyrinth.gameObject)
        {
            hitEdge.InvokeEvents();
            stoppedMoving.InvokeEvents();

            StopCoroutine(moving);
            // Clearing activeMagnet lets the player pick the same magnet again after the respawn.
            gameObject.transform.localPosition = spawnLocation;
            activeMagnet = null;

        }

        if (col.gameObject == finishPoint)
        {
            StopAllCoroutines();
            GameWon();
        }

        if (col.gameObject.transform.IsChildOf(checkPointsParentObject.transform))
        {
            // Briefly reparenting the checkpoint to the ball's parent gives its localPosition in
            // the ball's coordinate space. It is then put back under the checkpoint parent.
            col.gameObject.transform.SetParent(gameObject.transform.parent);
            spawnLocation = col.gameObject.transform.localPosition;
            col.gameObject.transform.SetParent(checkPointsParentObject.transform);
        }
    }

    public void GameWon()
    {
        canPlay = false;
        // Both flags are cleared and nothing here sets them again, so the ball ignores clicks
        // after a win.
        canClick = false;
        completed.InvokeEvents();
        if (GetComponent<MinigameObject>())
            MinigameController.instance.SetEndFinish(GetComponent<MinigameObject>());
    }

    public override void MiniGameSkipped(string miniGameId)
    {
        base.MiniGameSkipped(miniGameId);
        MinigameController.instance.IsMiniGameActive();
    }

    public void FinishMinigame(bool includeEvents)
    {
        // The minigame is finished only if it is still active, and includeEvents decides whether
        // completion events are raised.
        if (MinigameController.instance.IsMiniGameActive())
        {
            if (includeEvents)
                completed.InvokeEvents();
            MinigameController.instance.Finish();
        }
    }
}
