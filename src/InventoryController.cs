/*
 * Shows collected items in a vertical scroll list by activating child entries, and pauses vertical
 * scrolling while an item is dragged.
 */
using UnityEngine;
using Interfaces.Inventory;
using UnityEngine.UI;

public class InventoryController : MonoBehaviour {

    public static InventoryController instance;

	public ScrollRect inventoryScrollRect;
    /// <summary>
    /// Static, so one threshold is shared by every user of the class.
    /// </summary>
    public static float dragThreshold = 1f;
    InventoryObjectCollection currentlySelectedInventoryObject;

	void Awake(){
		instance = this;
	}

    public void AddToInventory(string interactableName)
    {
        Debug.Log("AddToInventory: " + interactableName);
        // Every child whose InventoryObjectCollection name matches is activated, so duplicates all
        // appear; each child needs that component.
        for (int i = 0; i < inventoryScrollRect.content.transform.childCount; i++)
        {
            if (inventoryScrollRect.content.transform.GetChild(i).GetComponent<InventoryObjectCollection>().interactableName == interactableName)
            {
                inventoryScrollRect.content.transform.GetChild(i).gameObject.SetActive(true);
            }
        }
    }
	/// <summary>
	/// Scrolling stays off until DropObject turns it back on.
	/// </summary>
	public void StartMovingObject() {
		inventoryScrollRect.vertical = false;
	}

	public void DropObject() {
		Debug.Log("DropObject");
		inventoryScrollRect.vertical = true;
	}

	public void InventoryObjectSelected(InventoryObjectCollection selectableInventoryObject) {
        Debug.Log("InventoryObjectSelected: " + selectableInventoryObject.gameObject.name);
        currentlySelectedInventoryObject = selectableInventoryObject;
    }

	public void InventoryObjectDeselected() {
        currentlySelectedInventoryObject = null;
    }

    /// <summary>
    /// Returns the first child's world position and needs at least one child.
    /// </summary>
    public Vector3 GetNextFreePosition()
    {
        return inventoryScrollRect.content.transform.GetChild(0).transform.position;
    }
}
