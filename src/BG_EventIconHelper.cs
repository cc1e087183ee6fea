/*
 * Hub icon for one event. While enabled it shows countdown text only for the event whose id equals
 * ID, and plays the hide trigger when the hub hides its icons; subscriptions are paired in
 * OnEnable and OnDisable. SetNoMistakesActiveWindow waits 0.3 s, then selects the NoMistakeMain
 * window and swaps the hub for the events dialog.
 */
using System.Collections;
using DG.Tweening;
using TMPro;
using UnityEngine;

public class BG_EventIconHelper : MonoBehaviour
{
	public GameObject animatorParent;

	public TextMeshProUGUI remainingTime;

	public int ID;

	private void OnEnable()
	{
		BG_EventController.OnRemainingTimeChange += SetRemainingTime;
		BgMainHubDialog.OnHideMainHubIcons += HideIcon;
	}

	private void OnDisable()
	{
		BG_EventController.OnRemainingTimeChange -= SetRemainingTime;
		BgMainHubDialog.OnHideMainHubIcons -= HideIcon;
	}

	private void SetRemainingTime(string time, int eventId)
	{
		if (eventId != ID)
		{
			return;
		}
		remainingTime.SetText(time);
	}

	public void SetNoMistakesActiveWindow()
	{
		StartCoroutine(EventWindowDelay());
	}

	private IEnumerator EventWindowDelay()
	{
		yield return new WaitForSeconds(0.3f);
		BG_EventController.Instance.SetActiveWindow(EventWindowsList.NoMistakeMain);
		UIManager.instance.closeDialog.Invoke(DialogIDs.MainHub);
		UIManager.instance.showDialog.Invoke(DialogIDs.EventsDialog);
	}

	public void HideIcon()
	{
		HideIcon("hideButton");
	}

	public void HideIcon(string triggerName)
	{
		Animator component = animatorParent.GetComponent<Animator>();
		// Keeps the animator's state on disable, so a hidden icon does not reset when its object
		// is re-enabled.
		component.keepAnimatorControllerStateOnDisable = true;
		component.SetTrigger(triggerName);
	}
}
