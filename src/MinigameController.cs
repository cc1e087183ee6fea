/*
 * Holds the scene's current minigame and turns finish and skip requests into
 * InteractableObjectEvents calls, passing that minigame's InteractableObject component. When no
 * minigame is current, Finish and Skip log an error and do nothing.
 */
using Interfaces.Interactable;
using UnityEngine;

public class MinigameController : MonoBehaviour
{
    public static MinigameController instance;
    [ReadOnly]
    public MinigameObject currentMinigame;

    private void Awake()
    {
        instance = this;
    }

    /// <summary>
    /// Clears isActive and closes the minigame screen before it raises completeMinigame.
    /// </summary>
    public void Finish()
    {
        if (currentMinigame == null)
        {
            Debug.LogError("You must have an active mini game");
            return;
        }

        currentMinigame.isActive = false;
        GameplayScreen.instance.MiniGameClose();
        Debug.Log("Invoke mg complete event");
        InteractableObjectEvents.instance.completeMinigame.Invoke(currentMinigame.GetComponent<InteractableObject>());
    }

    /// <summary>
    /// Unlike Finish, this leaves isActive and the screen untouched.
    /// </summary>
    public void Skip()
    {
        if (currentMinigame == null)
        {
            Debug.LogError("You must have an active mini game");
            return;
        }
        InteractableObjectEvents.instance.skipMinigame.Invoke(currentMinigame.GetComponent<InteractableObject>());
    }

    public void SetMinigame(MinigameObject mgo = null)
    {
        Debug.Log("Setting mini game");
        currentMinigame = mgo;
    }

    public bool IsMiniGameOpened()
    {
        return currentMinigame != null;
    }

    public bool IsMiniGameActive()
    {
        return currentMinigame != null && currentMinigame.isActive;
    }

    public bool IsInScene()
    {
        return currentMinigame != null && currentMinigame.isInScene;
    }

    /// <summary>
    /// Registers the minigame and finishes it in one call. A null argument ends at Finish's error.
    /// </summary>
    public void SetEndFinish(MinigameObject minigameObject)
    {
        SetMinigame(minigameObject);
        Finish();
    }
}
