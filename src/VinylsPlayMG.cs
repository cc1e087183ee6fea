/*
 * Lets the player pick a vinyl by pressing it and place it on release. On release the selected
 * vinyl's BgCollisionDetection decides. On a correct collision the previously placed vinyl is
 * shown again, the new one becomes placedVinyl and is hidden, and its events are scheduled.
 * Otherwise the selection is cleared and the vinyl shown. Only one vinyl is placed at a time.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;
using UnityEngine.Events;

public class VinylsPlayMG : MiniGameInputController
{

    public List<VinylObject> vinyls;

    [Space(10)]
    public GameObject selectedVinyl;
    public GameObject placedVinyl;

    public override void Pressed(Vector3 position, RaycastHit2D hitObject)
    {
        base.Pressed(position, hitObject);
        if (hitObject)
            SelectVinyl(hitObject.transform.gameObject);
    }

    public override void Released(Vector3 position, bool isClick, RaycastHit2D releasedObject)
    {
        base.Released(position, isClick, releasedObject);
        // Every release runs PlaceVinyl, whether or not a vinyl was pressed.
        PlaceVinyl();
    }

    IEnumerator LateInvoke(float delayTime, UnityEvent ue)
    {
        yield return new WaitForSeconds(delayTime);
        ue.Invoke();
    }

    void Start()
    {

    }

    public void PlaceVinyl()
    {
        for (int i = 0; i < vinyls.Count; i++)
        {
            if (vinyls[i].vinyl == selectedVinyl)
            {
                // A vinyl without BgCollisionDetection is left selected and unchanged.
                if (!vinyls[i].vinyl.GetComponent<BgCollisionDetection>())
                    break;
     
                if (vinyls[i].vinyl.GetComponent<BgCollisionDetection>().activeCorrectCollision)
                {
                    ReturnPlacedVinyl();
           
                    placedVinyl = selectedVinyl;
          
                    selectedVinyl = null;
                
                    // Hiding covers the vinyl's own SpriteRenderer and that of its first child, if
                    // there is one.
                    if (vinyls[i].vinyl.GetComponent<SpriteRenderer>())
                    {
                        vinyls[i].vinyl.GetComponent<SpriteRenderer>().enabled = false;

                        if (vinyls[i].vinyl.transform.childCount > 0)
                            vinyls[i].vinyl.transform.GetChild(0).GetComponent<SpriteRenderer>().enabled = false;

                    }
                    if (vinyls[i].vinylEvent.Count <= 0)
                        break;

                    for (int j = 0; j < vinyls[i].vinylEvent.Count; j++)
                    {
                        // Each event gets its own coroutine timed from this moment, so delays are
                        // not chained: delays of 1 and 2 fire one second apart.
                        StartCoroutine(LateInvoke(vinyls[i].vinylEvent[j].delayTime,vinyls[i].vinylEvent[j].eventToInvoke));
                    }
                    return;
                }
                else
                {
                    // A wrong drop clears the selection and makes the vinyl visible again.
                    selectedVinyl = null;

                    if (vinyls[i].vinyl.GetComponent<SpriteRenderer>())
                    { 
                        vinyls[i].vinyl.GetComponent<SpriteRenderer>().enabled = true;

                        if (vinyls[i].vinyl.transform.childCount > 0)
                            vinyls[i].vinyl.transform.GetChild(0).GetComponent<SpriteRenderer>().enabled = true;
                    }
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Shows the previously placed vinyl again. PlaceVinyl replaces placedVinyl right after this
    /// call.
    /// </summary>
    void ReturnPlacedVinyl()
    {
        if (placedVinyl != null)
        {
            for (int i = 0; i < vinyls.Count; i++)
            {
                if (vinyls[i].vinyl == placedVinyl)
                {
                    if (!vinyls[i].vinyl.GetComponent<SpriteRenderer>())
                        break;

                    vinyls[i].vinyl.GetComponent<SpriteRenderer>().enabled = true;

                    if (vinyls[i].vinyl.transform.childCount > 0)
                        vinyls[i].vinyl.transform.GetChild(0).GetComponent<SpriteRenderer>().enabled = true;

                    break;
                }
            }
        }
    }

    /// <summary>
    /// A press on anything outside the list keeps the previous selection.
    /// </summary>
    public void SelectVinyl(GameObject go)
    {
        for (int i = 0; i < vinyls.Count; i++)
        {
            if (vinyls[i].vinyl == go)
            {
                selectedVinyl = go;
            }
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
                // There is no finish event here, so includeEvents only logs.
                Debug.Log("<color=yellow>Nije bio moguc poziv Finish eventa.</color>");
            }
            MinigameController.instance.Finish();
        }
    }
}

[Serializable]
public class VinylObject
{

    public GameObject vinyl;
    public Transform resetPosition;

    public List<BgEvent> vinylEvent;
}
