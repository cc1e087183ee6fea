/*
 * A marker component carrying a single flag, blockClick, which defaults to true.
 */
using UnityEngine;

public class BgBlockClick : MonoBehaviour
{
    public bool blockClick = true;
}
