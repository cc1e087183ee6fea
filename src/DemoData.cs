/*
 * Serializable JSON shape of the demo_data file that UIManager reads and writes.
 */
using System;
using UnityEngine;

[Serializable]
public class DemoData
{
    public bool hasLevelsToPlay;
}
