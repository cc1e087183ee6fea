/*
 * Serializable tree node that pairs a ZoomZoneClickObject with child links of the same type.
 */
using System.Collections.Generic;

[System.Serializable]
public class ZoomZoneLinking {
    public bool foldTask;
    public ZoomZoneClickObject zzco;
    public List<ZoomZoneLinking> zoomZones = new List<ZoomZoneLinking>();
}
