/*
 * A concrete inventory item type that keeps every InventoryObject handler as inherited.
 */
using UnityEngine;

namespace Interfaces.Inventory {
    public class ClickableInventoryObject : InventoryObject {

    }
}
