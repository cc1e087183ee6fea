/*
 * Hides the hint, skip and time icons each time the object is enabled, leaving their counter
 * objects as they are.
 */
using UnityEngine;
using UnityEngine.UI;

public class BG_SettingsIconEnabler : MonoBehaviour
{
	public Image hintIcon;
	public GameObject hintIconCounter;

	public Image skipIcon;
	public GameObject skipIconCounter;

	public Image timeIcon;
	public GameObject timeIconCounter;

	private void OnEnable()
	{
		hintIcon.gameObject.SetActive(false);
		skipIcon.gameObject.SetActive(false);
		timeIcon.gameObject.SetActive(false);
	}
}
