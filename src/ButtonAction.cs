/*
 * Gives a UI button behaviour set up in the inspector. On click it may tell the UI manager that
 * the shop is opening, then plays a sound chosen by buttonType. It then asks UIManager to close
 * each listed dialog, and only after that to open each listed dialog. The click listener is
 * attached in OnEnable and detached in OnDisable, with listenerAdded tracking whether it is
 * attached.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ButtonAction : MonoBehaviour
{
	public enum ButtonType
	{
		Regular,
		Positive,
		Negative,
		Locked,
		Arrow,
		NoSound
	}

	public enum ShopOpenedFrom
	{
		MainMenu,
		GamePlay,
		LastOpenedDialog,
		MainMenuFromLevel
	}

	[Header("Flow")]
	public List<DialogIDs> openDialogs;

	public List<DialogIDs> closeDialogs;

	[Header("Shop")]
	public bool opensShop;

	public ShopOpenedFrom shopOpenedFrom;

	[Header("Hub")]
	public bool openHub;

	[Header("Button Properties")]
	public ButtonType buttonType;

	private bool listenerAdded;

	private void Start()
	{
	}

	/// <summary>
	/// The listener is skipped on an event-window button while the additive shop is open; OnDisable
	/// removes it only when it was added here, so add and remove stay paired.
	/// </summary>
	private void OnEnable()
	{
		// Skipped only when the object has a BG_EventWindowHelper and the event controller reports
		// the additive shop as open. BG_EventController.Instance is read only for objects that
		// have that helper.
		if (!(GetComponent<BG_EventWindowHelper>() != null) || !BG_EventController.Instance.additiveShopOpen)
		{
			if (GetComponent<Button>() != null)
			{
				GetComponent<Button>().onClick.AddListener(ButtonClicked);
				listenerAdded = true;
			}
		}
	}

	/// <summary>
	/// The listener is removed whenever OnEnable added it, regardless of later changes to
	/// additiveShopOpen.
	/// </summary>
	private void OnDisable()
	{
		if (listenerAdded)
		{
			listenerAdded = false;
			if (GetComponent<Button>() != null)
			{
				GetComponent<Button>().onClick.RemoveListener(ButtonClicked);
			}
		}
	}

	public void ButtonClicked()
	{
		if (opensShop)
		{
			UIManager.instance.ShopIsOpening(shopOpenedFrom);
		}
		PlayButtonSound();
		for (int i = 0; i < closeDialogs.Count; i++)
		{
			UIManager.instance.closeDialog.Invoke(closeDialogs[i]);
		}
		for (int j = 0; j < openDialogs.Count; j++)
		{
			UIManager.instance.showDialog.Invoke(openDialogs[j]);
			// For each opened dialog, MainHub is also shown only if openHub is set, every manager
			// and level reference is non-null, and the current level is the main hub level. Any
			// failed check moves on to the next dialog. Example: two entries in openDialogs with
			// all conditions met call showDialog four times, twice for MainHub.
			if (!openHub || !(LevelManager.instance != null) || !(LevelManager.instance.singleLevel != null) || !(BgLevelChoseMainHub.instance != null) || !(BgLevelChoseMainHub.instance.mainHubLevel != null) || !(LevelManager.instance.singleLevel == BgLevelChoseMainHub.instance.mainHubLevel))
			{
				continue;
			}
			UIManager.instance.showDialog.Invoke(DialogIDs.MainHub);
		}
	}

	private void PlayButtonSound()
	{
		if (SoundManager.instance == null)
		{
			Debug.LogError("SoundManager missing");
			return;
		}
		// NoSound plays nothing, and so does any value not listed here.
		switch (buttonType)
		{
		case ButtonType.Regular:
			SoundManager.instance.PlaySound(SoundItem.ButtonRegular);
			break;
		case ButtonType.Positive:
			SoundManager.instance.PlaySound(SoundItem.ButtonPositive);
			break;
		case ButtonType.Negative:
			SoundManager.instance.PlaySound(SoundItem.ButtonNegative);
			break;
		case ButtonType.Locked:
			SoundManager.instance.PlaySound(SoundItem.ButtonLocked);
			break;
		case ButtonType.Arrow:
			SoundManager.instance.PlaySound(SoundItem.ButtonArrow);
			break;
		case ButtonType.NoSound:
			break;
		}
	}
}
