/*
 * Attaches one in-game event reference to a scene object.
 */
using UnityEngine;

public class BG_EventUI : MonoBehaviour
{
	public BG_IngameEvent ingameEvent;
}
