/*
 * Serializable containers for the saved event list; JsonUtility needs a class around the list.
 */
using System.Collections.Generic;

[System.Serializable]
public class EventDataHolder
{
	public BG_IngameEventSerialization ingameEvent;

	public UnityEngine.GameObject ingameEventButton;
}
[System.Serializable]
public class EventDataHolderWrapper
{
	public List<EventDataHolder> events;
}
