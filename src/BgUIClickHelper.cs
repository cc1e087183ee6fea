/*
 * Logs the origin object's name when HandleClick is called.
 */
using UnityEngine;

public class BgUIClickHelper : MonoBehaviour
{
	public GameObject origin;

    public void HandleClick()
    {
		Debug.Log("Click originated from " + origin.name);
    }
}
