/*
 * Holds one localizable string with its id in the localization XML, and refreshes the LocalizeMe
 * components registered with it. LocalizeAsset and ResetData change textData and then call
 * Refresh; SetData and SaveOriginal change fields without notifying anyone.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "ScriptableText", menuName = "CardTemplate/ScriptableText", order = 5)]
public class ScriptableText : ScriptableObject
{
	public int numberInXML;

	public string textData;
	public float size;

	public string originalTextData;

	public List<LocalizeMe> listeners = new List<LocalizeMe>();

	public void SetData(int number, string text)
    {
		numberInXML = number;
		textData = text;
    }

	public void LocalizeAsset(string text)
    {
		textData = text;
		Refresh();
    }

	public void SaveOriginal()
    {
		originalTextData = textData;
    }

	public void Refresh()
    {		
		for (int i = 0; i < listeners.Count; i++)
        {
			// Null entries, including destroyed components, are skipped.
			if (listeners[i] != null)
            {
				listeners[i].RefreshMe();
			}			
		}		
    }

	public void ResetData()
    {
		textData = originalTextData;
		Refresh();
    }

	/// <summary>
	/// Discards every registered listener when the asset is disabled.
	/// </summary>
	void OnDisable()
	{
		listeners = new List<LocalizeMe>();
	}

	public void RegisterNewListener(LocalizeMe lok)
    {
		listeners.Add(lok);
    }

	public void DeleteListener(LocalizeMe lok)
	{
		listeners.Remove(lok);
	}

	public void FixArab()
    {

    }

	public void FixFarsi()
    {
		
	}
}
