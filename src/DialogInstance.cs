/*
 * Drives one dialog panel by listening to UIManager's showDialogActual and closeDialogActual
 * events, and acts only on IDs equal to dialogInstanceId. Show and close mirror each other: sound,
 * gameplay blocking, the child Animator trigger (or direct activation of the first grandchild),
 * and blur. While the dialog is shown, a full Escape press closes it through UIManager and then
 * requests each dialog in openDialogsOnClose.
 */
using System.Collections.Generic;
using UnityEngine;

public class DialogInstance : MonoBehaviour
{
	[Header("Default")]
	public DialogIDs dialogInstanceId;

	public bool controlEscapeButton = true;

	public bool playAnimation = true;

	[Header("Sounds")]
	public bool playOpenSound = true;

	public bool playCloseSound = true;

	public List<DialogIDs> openDialogsOnClose;

	public bool blockGameplay = true;

	public bool UseBlur;

	/// <summary>
	/// Update ignores Escape unless this flag is set.
	/// </summary>
	private bool dialogShown;

	/// <summary>
	/// Set on Escape key-down and cleared by every close event. A key-up therefore acts only if its
	/// key-down came after the most recent close of any dialog.
	/// </summary>
	private bool didStartEscape;

	private void Start()
	{
		if (UIManager.instance != null)
		{
			UIManager.instance.showDialogActual.AddListener(ShowDialog);
			UIManager.instance.closeDialogActual.AddListener(CloseDialog);
		}
	}

	private void OnDestroy()
	{
		if (UIManager.instance != null)
		{
			UIManager.instance.showDialogActual.RemoveListener(ShowDialog);
			UIManager.instance.closeDialogActual.RemoveListener(CloseDialog);
		}
	}

	private void ShowDialog(DialogIDs id)
	{
		if (dialogInstanceId != id)
		{
			return;
		}
		dialogShown = true;
		if (playOpenSound && SoundManager.instance != null)
		{
			SoundManager.instance.PlaySound(SoundItem.DialogOpen);
		}
		// blockGameplay is read again on close, so changing it while the dialog is shown leaves
		// BlockGameplay and UnblockGameplay calls unpaired.
		if (blockGameplay)
		{
			UIManager.instance.BlockGameplay();
		}
		if (playAnimation)
		{
			// Needs an Animator on the first child when playAnimation is set; otherwise it toggles
			// the first child's first child.
			base.transform.GetChild(0).GetComponent<Animator>().SetTrigger("ShowDialog");
		}
		else
		{
			base.transform.GetChild(0).GetChild(0).gameObject.SetActive(value: true);
		}
		if (UseBlur)
		{
			if ((bool)BlurRenderer.instance)
			{
				BlurRenderer.instance.ShowBlur();
			}
		}
		else if ((bool)BlurRenderer.instance)
		{
			BlurRenderer.instance.HideBlur();
		}
	}

	private void CloseDialog(DialogIDs id)
	{
		// Cleared before the ID check, so closing any dialog cancels a half-finished Escape press
		// on this one.
		didStartEscape = false;
		if (dialogInstanceId != id)
		{
			return;
		}
		dialogShown = false;
		if (playCloseSound && SoundManager.instance != null)
		{
			SoundManager.instance.PlaySound(SoundItem.DialogClose);
		}
		if (blockGameplay)
		{
			UIManager.instance.UnblockGameplay();
		}
		if (playAnimation)
		{
			base.transform.GetChild(0).GetComponent<Animator>().SetTrigger("CloseDialog");
		}
		else
		{
			base.transform.GetChild(0).GetChild(0).gameObject.SetActive(value: false);
		}
		if (UseBlur && BlurRenderer.instance.blurActive)
		{
			BlurRenderer.instance.HideBlur();
		}
	}

	private void Update()
	{
		if (!dialogShown)
		{
			return;
		}
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			didStartEscape = true;
		}
		if (Input.GetKeyUp(KeyCode.Escape) && didStartEscape && controlEscapeButton && !Constants.nativeFullscreenShown)
		{
			UIManager.instance.closeDialog.Invoke(dialogInstanceId);
			for (int i = 0; i < openDialogsOnClose.Count; i++)
			{
				UIManager.instance.showDialog.Invoke(openDialogsOnClose[i]);
			}
		}
	}

	private void OnDisable()
	{
	}
}
