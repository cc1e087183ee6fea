/*
 * Shows energy as a fill and a "current/max" text, kept current through
 * BG_EnergySystem.OnEnergyChange while enabled. On each enable it also shows the free-refill and
 * rate-us buttons only if their PlayerPrefs flags are nonzero.
 */
using Economy;
using DorbeRia;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;


public class BG_ShopEnergyDialog : MonoBehaviour
{
	public delegate void AdButtonShow(bool show);
	public static event AdButtonShow OnAdButtonShow;

	public Image energyFillImage;
	public TextMeshProUGUI energyText;

	public Scrollbar scrollbar;


	public GameObject refillButton;
	public GameObject rateUsButton;

	bool refillButtonActive;
	bool rateUsButtonActive;

	private void OnEnable()
    {
		BG_EnergySystem.Instance.OnEnergyChange += UpdateEnergyAmmount;
		UpdateEnergyAmmount();


		if (refillButton != null)
		{
			// GetInt returns 0 for a missing key, so the button stays hidden until the flag is
			// stored as any nonzero value.
			refillButtonActive = PlayerPrefs.GetInt("freeEnergyRefillAvailable") != 0;

			if (refillButtonActive)
			{
				refillButton.SetActive(true);
			}

			else
				refillButton.SetActive(false);
		}

		if (rateUsButton != null)
		{
			rateUsButtonActive = PlayerPrefs.GetInt("rateUsEnergyRefillAvailable") != 0;

			if (rateUsButtonActive)
			{
				rateUsButton.SetActive(true);
			}
			else
				rateUsButton.SetActive(false);
		}
	}
	
	private void OnDisable()
    {
		BG_EnergySystem.Instance.OnEnergyChange -= UpdateEnergyAmmount;
	}


	void UpdateEnergyAmmount()
    {
		if(energyFillImage != null)
        {
			energyFillImage.fillAmount = (float)BG_EnergySystem.Instance.currentEnergy / BG_EnergySystem.Instance.maxEnergy;
		}

		// Unlike the fill, the text is written without a null check; 3 of 5 energy reads "3/5".
		energyText.text = BG_EnergySystem.Instance.currentEnergy.ToString() + "/" + BG_EnergySystem.Instance.maxEnergy.ToString();
	}
}
