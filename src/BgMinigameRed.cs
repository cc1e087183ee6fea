/*
 * Reports completion through the shared completeMinigame event, mirrors its enabled state onto its
 * first child, and can set or end the controller's current minigame, with the same flow as the
 * blue variant.
 */
using Interfaces.Interactable;
using UnityEngine;

public class BgMinigameRed : InteractableObject
{
	public void CompleteRed()
	{
		InteractableObjectEvents.instance.completeMinigame.Invoke(this);
	}

    public void OnEnable()
    {
        transform.GetChild(0).gameObject.SetActive(true);
    }

    public void OnDisable()
    {
        transform.GetChild(0).gameObject.SetActive(false);
    }

    public void ActivateThisMG(MinigameObject mgo)
    {
        MinigameController.instance.currentMinigame = mgo;
    }

    public void FinishMinigame(bool includeEvents)
    {
        if (MinigameController.instance.IsMiniGameActive())
        {
            // Only logs; no event is raised before Finish.
            if (includeEvents)
            {
                Debug.Log("<color=yellow>Nije bio moguc poziv Finish eventa.</color>");
            }
            MinigameController.instance.Finish();
        }
    }
}
