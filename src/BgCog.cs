/*
 * Tags a screw with a CogType that gears compare against their target.
 */
using UnityEngine;

public class BgCog : MonoBehaviour
{
    public CogType cogType;
}
