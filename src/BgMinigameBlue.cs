/*
 * Lets an interactable report its own completion through the shared completeMinigame event, keep
 * its first child active only while it is enabled, and set or end the controller's current
 * minigame.
 */
using Interfaces.Interactable;
using UnityEngine;

public class BgMinigameBlue : InteractableObject
{
    public void CompleteBlue()
	{
		InteractableObjectEvents.instance.completeMinigame.Invoke(this);
	}

    public void OnEnable()
    {
        transform.GetChild(0).gameObject.SetActive(true);
    }

    public void ActivateThisMG(MinigameObject mgo)
    {
        MinigameController.instance.currentMinigame = mgo;
    }

    public void OnDisable()
    {
        transform.GetChild(0).gameObject.SetActive(false);
    }

    public void FinishMinigame(bool includeEvents)
    {
        if (MinigameController.instance.IsMiniGameActive())
        {
            // Only adds a log line; no event fires before Finish.
            if (includeEvents)
            {
                Debug.Log("<color=yellow>Nije bio moguc poziv Finish eventa.</color>");
            }
            MinigameController.instance.Finish();
        }
    }
}
