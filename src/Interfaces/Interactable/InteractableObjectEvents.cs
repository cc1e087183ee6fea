/*
 * Holds the shared UnityEvents through which interactables, inventory and minigames announce
 * clicks, collection, selection, drops, stays, completion, crafting, shaking and skips. Senders
 * reach them through the static instance, which is set only in Awake, so no event can be raised
 * before this component has woken. With several such components in a scene, the last one to wake
 * wins. Each event type below is a serializable UnityEvent subclass, so listeners can be wired in
 * the Inspector.
 */
using System;
using Interfaces.Inventory;
using UnityEngine;
using UnityEngine.Events;

namespace Interfaces.Interactable
{
    public class InteractableObjectEvents : MonoBehaviour
    {
        public static InteractableObjectEvents instance;

        [SerializeField] public InteractableClicked interactableClicked;
        [SerializeField] public InteractableCollected interactableCollected;
        [SerializeField] public InteractableSelected interactableSelected;
        [SerializeField] public InteractableDeselected interactableDeselected;
        /// <summary>
        /// The dragged object comes first and the spot second, as DraggableOnDropObject and
        /// DroppableObject pass them.
        /// </summary>
        [SerializeField] public InteractableDroppedOn interactableDroppedOn;
        [SerializeField] public DropIsGood dropIsGood;
        /// <summary>
        /// Both staying events share one type: the moving object, then the DropSpotObject it stays
        /// in, which StayingOnMoveObject can pass as null.
        /// </summary>
        [SerializeField] public InteractableStayingInObject interactableStayingInTime;
        [SerializeField] public InteractableStayingInObject interactableStayingOnMove;
        [SerializeField] public CompleteMinigame completeMinigame;
        [SerializeField] public CompleteKeypad completeKeypad;
        [SerializeField] public InventorySelect inventorySelect;
        [SerializeField] public InventoryDragStarted inventoryDragStarted;
        [SerializeField] public AssetCrafted assetCrafted;
        /// <summary>
        /// Raised by InteractionController.CameraShaked once for each registered ShakeObject.
        /// </summary>
        [SerializeField] public ObjectShaken objectShaken;
        [SerializeField] public SkipMinigame skipMinigame;

        private void Awake()
        {
            instance = this;
        }
    }

    [Serializable]
    public class InteractableClicked : UnityEvent<InteractableObject> {}
    
    [Serializable]
    public class InteractableCollected : UnityEvent<InteractableObject> {}
    
    [Serializable]
    public class InteractableSelected : UnityEvent<InteractableObject> {}
    
    [Serializable]
    public class InteractableDeselected : UnityEvent<InteractableObject> {}
    
    /// <summary>
    /// Inventory events carry an InventoryObjectCollection rather than an InteractableObject.
    /// </summary>
    [Serializable]
    public class InventorySelect : UnityEvent<InventoryObjectCollection> {}
    
    [Serializable]
    public class InteractableDroppedOn : UnityEvent<InteractableObject, InteractableObject> {}

    [Serializable]
    public class DropIsGood : UnityEvent<InteractableObject, InteractableObject> { }
    
    [Serializable]
    public class InteractableStayingInObject : UnityEvent<InteractableObject, InteractableObject> {}
    
    [Serializable]
    public class InventoryDragStarted : UnityEvent<InventoryObjectCollection> { }

    [Serializable]
    public class AssetCrafted : UnityEvent<InventoryObjectCollection> { }

    [Serializable]
    public class CompleteMinigame : UnityEvent<InteractableObject> { }

    [Serializable]
    public class CompleteKeypad : UnityEvent<InteractableObject> { }

    [Serializable]
    public class ObjectShaken : UnityEvent<InteractableObject> { }

    [Serializable]
    public class SkipMinigame : UnityEvent<InteractableObject> { }
}
