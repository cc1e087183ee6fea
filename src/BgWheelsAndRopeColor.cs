/*
 * Tags a rope object with the RopeColor that BgWheelsAndRopes.Spin compares against.
 */
using UnityEngine;

public class BgWheelsAndRopeColor : MonoBehaviour
{
    public RopeColor ropeColor;
}
