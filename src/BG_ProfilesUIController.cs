/*
 * Shows and hides a four-slot profile picker. Slot labels are refilled from
 * BG_ProfilesController.Instance.profileNames, and the slot whose name matches BG_ProfileData's
 * current profile is marked selected. The panel slides and the buttons scale in and out with
 * DOTween. Selection state, currentlyClickedProfileIndex and profileSelected, lives in
 * BG_ProfilesController: this class writes the index when a slot is matched or clicked and reads
 * it when removing or selecting. Leaving the screen goes through CheckIfThereIsProfileSelected.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class BG_ProfilesUIController : MonoBehaviour
{
	public static BG_ProfilesUIController Instance;

	public GameObject allProfiles;

	public GameObject profileOneText, profileOneSelection;
    public GameObject profileTwoText, profileTwoSelection;
    public GameObject profileThreeText, profileThreeSelection;
    public GameObject profileFourText, profileFourSelection;

    public List<BG_ProfilesScreenProfile> profiles;

    public GameObject returnButton;

    public GameObject noProfileSelected;

    public GameObject newProfileButton, deleteProfileButton, selectProfileButton;


	public UnityEvent onCloseProfilesScreen;
	void Awake()
    {
		// A duplicate destroys its whole GameObject, so the first Instance stays.
		if (Instance != null && Instance != this)
		{
			Destroy(this.gameObject);
			return;
		}
		Instance = this;
    }

    private void OnEnable()
    {
		// Select starts non-interactable each time this object is enabled, before any slot has
		// been picked.
		selectProfileButton.GetComponent<Button>().interactable = false;
	}

    public void ShowProfilesScreen()
    {
		// -1 means no slot has been clicked yet; ShowExistingProfiles may replace it right away if
		// a stored name matches the active profile.
		BG_ProfilesController.Instance.currentlyClickedProfileIndex = -1;
		ShowExistingProfiles();
		ShowButtons();	
	}

	public void HideProfilesScreen()
	{
		HideExistingProfiles();
		HideButtons();
	}

	/// <summary>
	/// Removes the clicked slot's profile, redraws the labels and clears profileSelected. If any
	/// profiles remain, it then selects the last one both in the controller and on its slot widget.
	/// </summary>
	public void RemoveProfile()
    {
		BG_ProfilesController.Instance.RemoveProfile(BG_ProfilesController.Instance.currentlyClickedProfileIndex);
		BG_ProfilesController.Instance.CheckIfSelectedProfileIsValidForActions(BG_ProfilesController.Instance.currentlyClickedProfileIndex);
		ShowExistingProfiles();

		BG_ProfilesController.Instance.profileSelected = false;

		// Example: with three names left after removal, index 2 is selected on both sides.
		if (BG_ProfilesController.Instance.profileNames.Count >= 1)
		{
			BG_ProfilesController.Instance.SelectProfile(BG_ProfilesController.Instance.profileNames.Count - 1);
			profiles[BG_ProfilesController.Instance.profileNames.Count - 1].SelectProfile(BG_ProfilesController.Instance.profileNames.Count - 1);
		}
	}

	public void SelectProfile()
    {
		BG_ProfilesController.Instance.SelectProfile(BG_ProfilesController.Instance.currentlyClickedProfileIndex);
    }

	public void ShowExistingProfiles()
    {
		//All profiles get emptied, because we update every name each time we open this screen
		profileOneText.GetComponent<TextMeshProUGUI>().SetText("Empty slot");
		profileTwoText.GetComponent<TextMeshProUGUI>().SetText("Empty slot");
		profileThreeText.GetComponent<TextMeshProUGUI>().SetText("Empty slot");
		profileFourText.GetComponent<TextMeshProUGUI>().SetText("Empty slot");


		// Only indices 0 to 3 have labels, so any fifth or later name is not shown, and slots at
		// or past Count keep "Empty slot".
		for (int i = 0, length = BG_ProfilesController.Instance.profileNames.Count; i < length; i++) 
		{
			if(i==0)
            {
				profileOneText.GetComponent<TextMeshProUGUI>().SetText(BG_ProfilesController.Instance.profileNames[i]);
            }

			else if(i==1)
            {
				profileTwoText.GetComponent<TextMeshProUGUI>().SetText(BG_ProfilesController.Instance.profileNames[i]);
			}

			else if(i==2)
            {
				profileThreeText.GetComponent<TextMeshProUGUI>().SetText(BG_ProfilesController.Instance.profileNames[i]);
			}

			else if (i == 3)
			{
				profileFourText.GetComponent<TextMeshProUGUI>().SetText(BG_ProfilesController.Instance.profileNames[i]);
			}
		}

		// Every match selects its slot, so with duplicate names the last matching index ends up as
		// currentlyClickedProfileIndex.
		for (int i = 0; i < BG_ProfilesController.Instance.profileNames.Count; i++) 
		{
			if (BG_ProfilesController.Instance.profileNames[i].Equals(BG_ProfileData.Instance.profileName))
			{
				Debug.Log("Chaning active profile");

				//I added this here because starting from the game selected profile get updated, then the ui, so we had no time to init setting this appropriately
				BG_ProfilesController.Instance.currentlyClickedProfileIndex = i;				

				profiles[i].SelectProfile(i);
			}
        }

		// Slides the panel to x = 505 over 0.3 s; HideExistingProfiles moves it back to -130.
		DG.Tweening.Sequence t = DOTween.Sequence();	
		t.Append(allProfiles.GetComponent<RectTransform>().DOAnchorPosX(505, 0.3f));
    }

	public void HideExistingProfiles()
    {
		DG.Tweening.Sequence t = DOTween.Sequence();
		t.Append(allProfiles.GetComponent<RectTransform>().DOAnchorPosX(-130, 0.3f));
	}

	public void ShowButtons()
    {
		StartCoroutine(ShowButtonsCoroutine());
	}

	/// <summary>
	/// Buttons grow to full size in turn, each over 0.3 s: new at 0 s, delete at 0.2 s, then select
	/// and return together at 0.4 s.
	/// </summary>
	IEnumerator ShowButtonsCoroutine()
    {
		DG.Tweening.Sequence t = DOTween.Sequence();
		t.Append(newProfileButton.transform.DOScale(new Vector3(1, 1, 1), 0.3f));

		yield return new WaitForSeconds(0.2f);

		DG.Tweening.Sequence t2 = DOTween.Sequence();
		t2.Append(deleteProfileButton.transform.DOScale(new Vector3(1, 1, 1), 0.3f));

		yield return new WaitForSeconds(0.2f);

		DG.Tweening.Sequence t3 = DOTween.Sequence();
		t3.Append(selectProfileButton.transform.DOScale(new Vector3(1, 1, 1), 0.3f));

		DG.Tweening.Sequence t4 = DOTween.Sequence();
		t4.Append(returnButton.transform.DOScale(new Vector3(1,1,1), 0.3f));
	}

	public void HideButtons()
    {
		StartCoroutine(HideButtonsCoroutine());
	}

	/// <summary>
	/// Mirrors the show order with the same 0.2 s stagger; the three action buttons shrink to
	/// (0,0,1) while return goes to (0,0,0).
	/// </summary>
	IEnumerator HideButtonsCoroutine()
    {
		DG.Tweening.Sequence t = DOTween.Sequence();
		t.Append(newProfileButton.transform.DOScale(new Vector3(0, 0, 1), 0.3f));

		yield return new WaitForSeconds(0.2f);

		DG.Tweening.Sequence t2 = DOTween.Sequence();
		t2.Append(deleteProfileButton.transform.DOScale(new Vector3(0, 0, 1), 0.3f));

		yield return new WaitForSeconds(0.2f);

		DG.Tweening.Sequence t3 = DOTween.Sequence();
		t3.Append(selectProfileButton.transform.DOScale(new Vector3(0, 0, 1), 0.3f));

		DG.Tweening.Sequence t4 = DOTween.Sequence();
		t4.Append(returnButton.transform.DOScale(new Vector3(0, 0, 0), 0.3f));
	}

	public void ShowNoProfileSelected(float delay)
    {
		StartCoroutine(ShowNoProfileSelectedCoroutine(delay));
	}

	/// <summary>
	/// Waits delay seconds, then scales the notice up over 0.3 s; the hide coroutine below does the
	/// same down to zero.
	/// </summary>
	IEnumerator ShowNoProfileSelectedCoroutine(float delay)
    {
		yield return new WaitForSeconds(delay);

		DG.Tweening.Sequence t5 = DOTween.Sequence();
		t5.Append(noProfileSelected.transform.DOScale(new Vector3(1, 1, 1), 0.3f));
	}

	public void HideNoProfileSelected(float delay)
	{
		StartCoroutine(HideNoProfileSelectedCoroutine(delay));
	}

	IEnumerator HideNoProfileSelectedCoroutine(float delay)
	{
		yield return new WaitForSeconds(delay);

		DG.Tweening.Sequence t5 = DOTween.Sequence();
		t5.Append(noProfileSelected.transform.DOScale(new Vector3(0,0,0), 0.3f));
	}

	//Ex: we wanna select profile2, and as a consequence we need to deselect 1,3 and 4
	//the one we wanna select becomes the currently clicked profile
	public void DeselectOtherProfiles(int exclude)
    {
		// The kept slot becomes the current index before the others are cleared.
		BG_ProfilesController.Instance.currentlyClickedProfileIndex = exclude;

		for (int i = 0; i < profiles.Count; i++) 
		{
			if (i == exclude)
			{
				// Only the kept slot's highlight is switched on; its widget's DeselectProfile is
				// not called.
				if (exclude == 0)
					profileOneSelection.SetActive(true);
				else if (exclude == 1)
					profileTwoSelection.SetActive(true);
				else if (exclude == 2)
					profileThreeSelection.SetActive(true);
				else if (exclude == 3)
					profileFourSelection.SetActive(true);
			}

			else
			{
				profiles[i].DeselectProfile();


				if (i == 0)
					profileOneSelection.SetActive(false);
				else if (i == 1)
					profileTwoSelection.SetActive(false);
				else if (i == 2)
					profileThreeSelection.SetActive(false);
				else if (i == 3)
					profileFourSelection.SetActive(false);
			}
		}
	}

	/// <summary>
	/// All four highlights are switched off on every pass, so any non-empty list gives the same
	/// result; an empty list changes nothing.
	/// </summary>
	public void DeselectAllProfiles()
    {
		for (int i = 0; i < profiles.Count; i++)
		{
			profiles[i].DeselectProfile();

			profileOneSelection.SetActive(false);
			profileTwoSelection.SetActive(false);
			profileThreeSelection.SetActive(false);
			profileFourSelection.SetActive(false);
		}
	}

	public void CheckIfThereIsProfileSelected()
    {
		// With a profile selected the close event fires; otherwise the no-profile notice appears
		// after 0.5 s.
		if (BG_ProfilesController.Instance.profileSelected)
			onCloseProfilesScreen.Invoke();

		else
        {
			Debug.Log("Show select profile screen");
			ShowNoProfileSelected(0.5f);
        }
	}
}
