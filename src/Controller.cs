/*
 * Abstract base for input controllers; PanMove does nothing unless a subclass overrides it.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public abstract class Controller :MonoBehaviour
{
	public virtual void PanMove()
	{
		// virtual empty method
	}
}
