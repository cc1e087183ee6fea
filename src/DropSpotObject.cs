/*
 * Marks a 2D trigger area that items can be dropped on. CheckTrigger passes enter and exit notices
 * to the inspector events listed for the named interactable. A click while an asset-bar item is
 * selected counts as dropping that item here.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

[RequireComponent(typeof(BoxCollider2D))]
public class DropSpotObject : Interfaces.Interactable.ClickableObject
{
    public List<TriggerEvents> triggerEvents = new List<TriggerEvents>();

    public bool useEnterExitEvents;
    public bool dropspotAndClickableConflict { get; set; }

    void Start()
    {
        if(GetComponent<BoxCollider2D>())
            GetComponent<BoxCollider2D>().isTrigger = true;
    }

    public void CheckTrigger(string interactableName, bool enter = true)
    {
        if (useEnterExitEvents)
        {
            for(int i=0;i < triggerEvents.Count; i++)
            {
                // Names are compared exactly and case-sensitively, and each matching entry fires.
                if (triggerEvents[i].interactableName.Equals(interactableName))
                {
                    if (enter)
                    {
                        triggerEvents[i].onTriggerEnter.Invoke();
                    }
                    else
                    {
                        triggerEvents[i].onTriggerExit.Invoke();
                    }
                }
            }
        }
    }

    public override void InteractableClicked()
    {
        if (AssetBar.instance && AssetBar.instance.selected && AssetBar.instance.GetAssetInInteractables(AssetBar.instance.selected))
        {
            // The good-drop test uses the component on the selected bar item, while the raised
            // event carries the one on the object that GetAssetInInteractables returns.
            if (Interfaces.SingleLevelController.instance.IsDropGood(AssetBar.instance.selected.GetComponent<Interfaces.Interactable.InteractableObject>(), this))
            {
                dropspotAndClickableConflict = true;
            }
            Interfaces.Interactable.InteractableObjectEvents.instance.interactableDroppedOn.Invoke(AssetBar.instance.GetAssetInInteractables(AssetBar.instance.selected).GetComponent<Interfaces.Interactable.InteractableObject>(), this);
        }
    }
}

[System.Serializable]
public class TriggerEvents
{
    public string interactableName;
    public UnityEvent onTriggerEnter;
    public UnityEvent onTriggerExit;
}
