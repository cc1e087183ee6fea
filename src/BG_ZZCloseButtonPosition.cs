/*
 * Each time this object is enabled, it moves the BG_ZZCloseButton singleton onto CloseButton's
 * position, so that instance must already exist.
 */
using UnityEngine;

public class BG_ZZCloseButtonPosition : MonoBehaviour
{
    public static BG_ZZCloseButtonPosition instance;

    public BG_ZZCloseButton closeButtonPositionHolder;
    public Transform CloseButton;

    private void Awake()
    {
        instance = this;
    }

    private void OnEnable()
    {
        BG_ZZCloseButton.instance.transform.position = CloseButton.transform.position;
    }
}
