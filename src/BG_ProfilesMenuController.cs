/*
 * Starts the profiles menu once the splash screens finish. It plays the background music, then,
 * waiting each frame until the needed component exists, shows the current profile, the first main
 * button, the quit button and the logo's ShowAna step. Escape opens the quit window at any time,
 * and a static Instance points to the first copy that woke.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BG_ProfilesMenuController : MonoBehaviour
{
	public static BG_ProfilesMenuController Instance;

	public GameObject selectedProfilesGO;
	public GameObject profilesMainButtonsGO;
	public GameObject bgGO;

	public BG_ProfilesScreenQuit quitWindow;

	public AudioSource background;
	public AudioSource buttonClickRegular;

	void Awake()
	{
		// A later copy only returns here, so Instance keeps pointing at the first one and the
		// later copy is not destroyed.
		if (Instance != null && Instance != this)
		{
			return;
		}
		Instance = this;
	}

	public void OnEnable()
	{

	}

	// Update is called once per frame
	void Update()
	{
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			quitWindow.ShowQuitScreen();
		}
	}


	public void SplashScreensDone()
    {
		StartCoroutine(SplashScreensDoneCoroutine());
	}

	public void ButtonClickSound()
    {
		SoundManager.instance.PlaySound(SoundItem.ButtonRegular);
	}

	IEnumerator SplashScreensDoneCoroutine()
    {
		SoundManager.instance.PlaySound(SoundItem.musicclip_bg_cq_gameplay_01);
		// WaitUntil checks once per frame, so each step waits until its component is attached
		// before calling into it.
		yield return new WaitUntil(() => selectedProfilesGO.GetComponent<BG_ProfilesScreenSelectedProfiles>() != null);
		selectedProfilesGO.GetComponent<BG_ProfilesScreenSelectedProfiles>().ShowCurrentProfile();
		yield return new WaitUntil(() => profilesMainButtonsGO.GetComponent<BG_ProfilesScreenMainButtons>() != null);
		profilesMainButtonsGO.GetComponent<BG_ProfilesScreenMainButtons>().ShowButton(0);
		// ShowQuitButton belongs to the main-buttons component, but it is only called after the
		// logo component has also been found.
		yield return new WaitUntil(() => bgGO.GetComponent<BG_ProfilesScreenLogo>() != null);
		profilesMainButtonsGO.GetComponent<BG_ProfilesScreenMainButtons>().ShowQuitButton(0.2f);
		bgGO.GetComponent<BG_ProfilesScreenLogo>().ShowAna();
	}
}
