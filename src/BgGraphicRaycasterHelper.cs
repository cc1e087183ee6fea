/*
 * Exposes an assigned GraphicRaycaster and target GameObject through a static Instance, which only
 * the first copy to wake sets.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class BgGraphicRaycasterHelper : MonoBehaviour
{
    public static BgGraphicRaycasterHelper Instance;
    public GraphicRaycaster raycaster;
    public GameObject target;

    private void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
        }
    }
}
