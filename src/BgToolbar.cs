/*
 * Manages a toolbar of cleaning-action buttons. Each ToolButton pairs an InteractableAction with
 * its button, glow and disabled overlay, plus flags for shown, interactable and selected.
 * GetToolButton returns the first entry whose action matches, or null. activeActions is reset to
 * empty on Awake and on each level load, then filled by UpdateActiveActions. The toolbar hides
 * itself with CanvasGroup alpha the same way the radial help menu does.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[System.Serializable]
public class ToolButton
{
    public InteractableAction action;
    public Button button;
    public Image icon;
    public Image glow;
    public Image disabled;

    [ReadOnly]
    public bool isActive;
    [ReadOnly]
    public bool isInteractable;
    [ReadOnly]
    public bool isSelected;
}

public class BgToolbar : MonoBehaviour
{
    public static BgToolbar instance;

    public List<ToolButton> buttons;

    [Space]
    public List<InteractableAction> activeActions;


    void Awake()
    {
        instance = this;
        activeActions = new List<InteractableAction>();
    }

    public void ClearActiveActionList()
    {
        activeActions = new List<InteractableAction>();
    }

    private void OnEnable()
    {
        // The level-load subscription is made only if LevelManager already exists when this object
        // is enabled.
        if (LevelManager.instance)
        {
            LevelManager.instance.onLevelLoad += ClearActiveActionList;
        }
    }

    void OnDisable()
    {
        LevelManager.instance.onLevelLoad -= ClearActiveActionList;
    }

    public ToolButton GetToolButton(InteractableAction ia)
    {
        ToolButton btn = null;

        foreach (ToolButton tb in buttons)
        {
            if (tb.action == ia)
            {
                btn = tb;
                break;
            }
        }

        return btn;
    }

    /// <summary>
    /// Coroutines cannot start on an inactive object, so the animation is skipped while the toolbar
    /// is inactive.
    /// </summary>
    public void AnimateToolButton(GameObject go, bool state)
    {
        if (gameObject.activeInHierarchy)
            StartCoroutine(LateAnimateToolButton(go, state));
    }

    IEnumerator LateAnimateToolButton(GameObject go, bool state)
    {
        float time = 0.0f;
        float duration = 0.2f;

        // Each frame interpolates from the current position rather than the start, so the movement
        // eases out. When time reaches duration the fraction is 1, and the child lands at (-100,
        // 0, 0) if state is true or at the origin otherwise.
        while(time < duration)
        {
            time += Time.deltaTime;
            if(state)
                go.transform.localPosition = Vector3.Lerp(go.transform.localPosition, new Vector3(-100f, 0f, 0f), time / duration);
            else
                go.transform.localPosition = Vector3.Lerp(go.transform.localPosition, Vector3.zero, time / duration);
            yield return null;
        }
    }

    public void DeactivateAllButtons()
    {
        foreach (ToolButton b in buttons)
        {
            b.button.gameObject.SetActive(false);
            b.isActive = false;
        }
    }

    public void ActivateButton(InteractableAction ia)
    {
        // Nothing happens for an action that has no matching ToolButton.
        if (GetToolButton(ia) != null)
        {
            GetToolButton(ia).button.gameObject.SetActive(true);
            GetToolButton(ia).isActive = true;
        }
    }

    public void InteractableButtonState(InteractableAction ia, bool state)
    {
        if (GetToolButton(ia) != null)
        {
            // The disabled overlay is shown exactly when the button is not interactable, and
            // skipped if no overlay is assigned.
            GetToolButton(ia).button.interactable = state;

            if (state)
            {
                if(GetToolButton(ia).disabled != null)
                    GetToolButton(ia).disabled.gameObject.SetActive(false);
            }
            else
            {
                if (GetToolButton(ia).disabled != null)
                    GetToolButton(ia).disabled.gameObject.SetActive(true);
            }

            GetToolButton(ia).isInteractable = state;
        }
    }

    public void SelectButton(InteractableAction ia)
    {
        // All flags are cleared first, so afterwards only the first button matching ia is
        // selected, or none if no button matches.
        foreach (ToolButton b in buttons)
        {
            b.isSelected = false;
        }

        foreach (ToolButton b in buttons)
        {
            if (b.action == ia)
            {
                if(!b.isSelected)
                {
                    b.isSelected = true;
                }
                
                break;
            }
        }
    }

    public void DeactivateAllGlows()
    {
        foreach (ToolButton b in buttons)
        {
            if (b.glow != null)
                b.glow.gameObject.SetActive(false);

            if (b.button != null)
                AnimateToolButton(b.button.transform.GetChild(0).gameObject, false);
        }
    }

    public void UpdateActiveActions()
    {
        foreach (BgInteractable bgi in BgInteractableCollection.instance.interactablsObjects)
        {
            // Adds each not-done interactable's action only once, even when several interactables
            // share it. Nothing is removed here.
            if (!bgi.isDone && !activeActions.Contains(bgi.action))
                activeActions.Add(bgi.action);
        }
    }

    private void Update()
    {
        if (UIManager.instance.gameplayBlocker.activeInHierarchy)
        {
            if (UIManager.instance.lastOpenedDialog == DialogIDs.MainMenu || UIManager.instance.lastOpenedDialog == DialogIDs.LevelDone)
            {
                if (GetComponent<CanvasGroup>().alpha != 0)
                    GetComponent<CanvasGroup>().alpha = 0;
            }
        }
        else
        {
            if (!UIManager.instance.gameplayBlocker.activeInHierarchy && GetComponent<CanvasGroup>().alpha != 1)
                GetComponent<CanvasGroup>().alpha = 1;
        }
    }
}
