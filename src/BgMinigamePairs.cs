using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Pair-matching board. An object at index i in firstPairs matches the object at index i in
/// secondPairs, and the game is won once every index is in removedIndexes.
/// </summary>
public class BgMinigamePairs : MiniGameInputController
{
    [Header ("Minigame Pairs:")]
    public bool inScene = false;
    public List<GameObject> firstPairs;
    public List<GameObject> secondPairs;
    public List<int> removedIndexes;

    /// <summary>
    /// Static, so the selection is shared by every pairs board and cleared again in each board's
    /// Awake.
    /// </summary>
    public static GameObject firstClicked;
    public static GameObject secondClicked;
    public EventToInvoke onFoundPairEvent;

    public BgEventSystem onClick;
    public bool canPlay = false;
    public float destroyAnimationDuration = 0.25f;
    public BgEventSystem onCorrectPair;
    public BgEventSystem onIncorrectPair;

    void Awake()
    {
        InitializeGame();
        removedIndexes = new List<int>();
    }

    void InitializeGame()
    {
        firstClicked = null;
        secondClicked = null;
        if (inScene == true)
            MinigameController.instance.currentMinigame = GetComponent<MinigameObject>();
        canPlay = true;
    }

    public override void Pressed(Vector3 position, RaycastHit2D hitObject)
    {
        base.Pressed(position, hitObject);
        if (canPlay == false)
            return;

        if (hitObject.collider == null)
            return;
        if (hitObject.collider.gameObject.GetComponent<Interfaces.Interactable.InteractableCollection>() != null && hitObject.collider.gameObject.GetComponent<Background>() == null)
            SelectPart(hitObject.collider.gameObject);
    }

    public void SelectPart(GameObject part)
    {
        onClick.InvokeEvents();

        // Clicking the current first selection again cancels it.
        if (firstClicked == part)
        {
            Deselect();
            return;
        }

        part.GetComponent<Animator>().enabled = true;

        if (firstClicked == null)
        {
            firstClicked = part;
            firstClicked.transform.GetChild(0).gameObject.SetActive(true);
        }
        else
        {
            secondClicked = part;
            Check();
        }
    }

    public void Check()
    {
        Debug.LogWarning("BG: First :" + firstClicked.name + " second: " + secondClicked.name);
        // Accepts the two clicks in either order. The != -1 test stops two objects that are in
        // neither list from matching, since both IndexOf calls would return -1.
        if (firstPairs.IndexOf(secondClicked) == secondPairs.IndexOf(firstClicked) && firstPairs.IndexOf(secondClicked) != -1)
        {
            Debug.LogWarning("Bg: correct pair");
            onCorrectPair.InvokeEvents();
            Remove();
        }
        else if (firstPairs.IndexOf(firstClicked) == secondPairs.IndexOf(secondClicked) && firstPairs.IndexOf(firstClicked) != -1)
        {
            Debug.LogWarning("Bg: correct pair");
            onCorrectPair.InvokeEvents();
            Remove();
        }
        else
        {
            onIncorrectPair.InvokeEvents();
            Debug.LogWarning("Bg: Wrong pair");
            Deselect();
        }
    }

    void Deselect()
    {
        StartCoroutine(DeselectCor());
    }

    IEnumerator DeselectCor()
    {
        // Wait for the end of the frame before resetting the scale and rotation, so the disabled
        // Animator does not overwrite them on this frame.
        yield return new WaitForEndOfFrame();
        firstClicked.transform.GetChild(0).gameObject.SetActive(false);

        if (firstClicked != null)
        {
            firstClicked.transform.localScale = Vector3.one;
            firstClicked.transform.localEulerAngles = Vector3.zero;
            firstClicked.GetComponent<Animator>().enabled = false;
        }

        if (secondClicked != null)
        {
            secondClicked.transform.localScale = Vector3.one;
            secondClicked.transform.localEulerAngles = Vector3.zero;
            secondClicked.GetComponent<Animator>().enabled = false;
        }


        firstClicked = null;
        secondClicked = null;
    }

    void Remove()
    {
        StartCoroutine(RemoveCor());
    }
    IEnumerator RemoveCor()
    {
        yield return new WaitForEndOfFrame();

        RemoveFromList();

        StartCoroutine(RemovePartAnimation(firstClicked));
        StartCoroutine(RemovePartAnimation(secondClicked));

        // Longer than the two phases of RemovePartAnimation at the default 0.25s, so both parts
        // have finished before the selection is cleared.
        yield return new WaitForSeconds(0.6f);

        if (firstClicked != null)
            firstClicked.transform.GetChild(0).gameObject.SetActive(false);

        firstClicked = null;
        secondClicked = null;

        CheckWin();
    }

    IEnumerator RemovePartAnimation(GameObject part)
    {
        part.GetComponent<Animator>().enabled = false;

        float curr_time = 0f;

        // The part first grows to 1.5x, then shrinks to near zero, and finally hides its child
        // sprites, leaving the object in place.
        Vector3 scaleUp = new Vector3(1.5f, 1.5f, 1);

        Vector3 target = new Vector3(0.01f, 0.01f, 1);
        Vector3 start = part.transform.localScale;
        if (BgInteractableController.instance != null)
            BgInteractableController.instance.ShowParticleOnLocation(part.gameObject.transform.position);

        part.transform.GetChild(0).gameObject.SetActive(false);

        while (curr_time < destroyAnimationDuration)
        {
            curr_time += Time.deltaTime;
            part.transform.localScale = Vector3.Lerp(start, scaleUp, (curr_time / destroyAnimationDuration));

            yield return null;
        }

        curr_time = 0f;

        while (curr_time < destroyAnimationDuration)
        {
            curr_time += Time.deltaTime;
            part.transform.localScale = Vector3.Lerp(scaleUp, target, (curr_time / destroyAnimationDuration));

            yield return null;
        }
        for (int i = 0; i < part.transform.childCount; i++)
        {
            if (part.transform.GetChild(i).GetComponent<SpriteRenderer>() != null)
            {
                part.transform.GetChild(i).GetComponent<SpriteRenderer>().enabled = false;
            }
        }
    }

    void RemoveFromList()
    {
        int index = -1;
        // Records the pair index once per found pair. Won compares this count to firstPairs.Count,
        // so a duplicate index could end the game early.
        if (firstPairs.Contains(firstClicked) || secondPairs.Contains(firstClicked))
        {
            index = firstPairs.IndexOf(firstClicked);
            if (index == -1)
                index = secondPairs.IndexOf(firstClicked);
            removedIndexes.Add(index);
        }
    }

    void CheckWin()
    {
        // onFoundPairEvent fires after every found pair, including the last one.
        if (onFoundPairEvent != null)
            StartCoroutine(InvokeEvents(onFoundPairEvent.delayTime, onFoundPairEvent.eventToTrigger));
        if (Won() == true)
        {
            CompleteMinigame();
        }
    }

    public void CompleteMinigame()
    {
        Debug.Log("BG: Finished minigame pairs.");
        MinigameController.instance.Finish();

        BgInteractableCollection.instance.SetLevelFinished();
        BgInteractableCollection.instance.LateFinishLevelCo();
    }

    bool Won()
    {
        Debug.Log("removed indexes: " + removedIndexes.Count + " first pairs: " + firstPairs.Count);
        if (removedIndexes.Count == firstPairs.Count)
            return true;
        return false;
    }

    IEnumerator InvokeEvents(float delay, UnityEvent ue)
    {
        yield return new WaitForSeconds(delay);
        ue.Invoke();
    }

    public override void MiniGameSkipped(string miniGameId)
    {
        base.MiniGameSkipped(miniGameId);
        if (MinigameController.instance.IsMiniGameActive())
            StartCoroutine(SkipCO());
        MinigameController.instance.SetEndFinish(GetComponent<MinigameObject>());
    }

    /// <summary>
    /// On a skip, solves each remaining pair in turn through Check, leaving a short gap between
    /// pairs. Check starts RemoveCor for each pair, and each RemoveCor clears the selection that
    /// the next pair replaces.
    /// </summary>
    IEnumerator SkipCO()
    {
        yield return new WaitForSeconds(0.1f);
        for (int i = 0; i < firstPairs.Count; i++)
        {
            if (removedIndexes.Contains(i) == false)
            {
                firstClicked = firstPairs[i];
                secondClicked = secondPairs[i];
                Check();
                yield return new WaitForSeconds(0.15f);
            }
        }
        CheckWin();
    }

    public void FinishMinigame(bool includeEvents)
    {
        if (MinigameController.instance.IsMiniGameActive())
        {
            if (includeEvents)
                Debug.Log("<color=yellow>Nije bio moguc poziv Finish eventa.</color>");
            MinigameController.instance.Finish();
        }
    }
}
