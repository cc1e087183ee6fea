/*
 * Turns the background collider into the camera's drag surface. Dragging it pans, releasing it
 * stops the pan with momentum, and pressing it while AssetBar has a selection starts an inventory
 * drag.
 */
using DG.Tweening;
using Interfaces.Interactable;
using Interfaces.Inventory;
using UnityEngine;

[RequireComponent(typeof(BoxCollider2D))]
public class Background : InteractableObject
{
	private void Start()
	{
		// Registers this collider so the camera limits panning to the background's scaled bounds.
		CameraMoveController.instance.SetupCameraForBackground(base.GetComponent<BoxCollider2D>());
	}

	public override void MouseDrag(Vector3 mousePosition)
	{
		InputManager.instance.MoveWithInput();
	}

	public override void MouseUp(Vector3 mousePosition)
	{
		CameraMoveController.instance.StopMove();
	}

	public override void MouseDown(Vector3 mousePosition)
	{
		if (AssetBar.instance.selected)
		{
			InteractableObjectEvents.instance.inventoryDragStarted.Invoke(AssetBar.instance.selected.GetComponent<InventoryObjectCollection>());
		}
	}
}
