/*
 * Holds one static flag, readable without any instance.
 */
using UnityEngine;

public class Constants : MonoBehaviour
{
	public static bool nativeFullscreenShown;
}
