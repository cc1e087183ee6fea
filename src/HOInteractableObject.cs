/*
 * Serializable hidden-object entry holding display and scramble names, silhouette, group size, and
 * always-active and in-inventory flags.
 */
using UnityEngine;

[System.Serializable]
public class HOInteractableObject
{
    public string itemName;
    public string itemNameLoc;
    public string itemNameScramble;
    public Sprite itemSilhouette;
    public string groupName;
    public string objectName;
    public int groupEnteties;
    public bool isAlwaysActive;
    public bool isInInventory;
}
