/*
 * Opens a named zoom zone at that zone's own position, and does nothing if the controller is
 * missing or no zone has that name.
 */
using System;
using UnityEngine;

public class BG_ZZCloseButton : MonoBehaviour
{
    public static BG_ZZCloseButton instance;

    private void Awake()
    {
        instance = this;
    }

    public void OpenZoomZone(String zzName)
    {
        if (ZoomZoneController.instance && ZoomZoneController.instance.GetZoomZone(zzName) != null)
        {
            ZoomZoneController.instance.FindZoomZoneAndOpen(zzName, ZoomZoneController.instance.GetZoomZone(zzName).transform.position, false);
        }
    }
}
