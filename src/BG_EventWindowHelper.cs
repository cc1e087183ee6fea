/*
 * Returns from the additive shop: if it was flagged open, it clears the flag, swaps dialogs and
 * asks BG_EventsWindows to reshow the active window.
 */
using UnityEngine;

public class BG_EventWindowHelper : MonoBehaviour
{
	public delegate void OpenEventWindow();

	public static event OpenEventWindow OnOpenEventWindow;

	public void ShowLastOpenedWindow()
	{
		if (BG_EventController.Instance.additiveShopOpen)
		{
			BG_EventController.Instance.additiveShopOpen = false;
			UIManager.instance.closeDialog?.Invoke(DialogIDs.ShopDialogAdditive);
			UIManager.instance.showDialog?.Invoke(DialogIDs.EventsDialog);
			BG_EventWindowHelper.OnOpenEventWindow?.Invoke();
		}
	}
}
