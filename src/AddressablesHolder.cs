using UnityEngine;

/// <summary>
/// Scene parent for a level's Addressables content. LevelManager loads the assets labelled with
/// the holder's type name (and with the world for Environment, the level name for the others) and
/// creates them under this transform.
/// </summary>
public class AddressablesHolder : MonoBehaviour
{
    /// <summary>
    /// Each name is an Addressables label.
    /// </summary>
    public enum AddressableType
    {
        Environment,
        Interactables
    }

    public AddressableType type;
}
