/*
 * Keeps an energy bar and count in step with BG_EnergySystem: it subscribes to OnEnergyChange
 * while enabled and refreshes at once on enable.
 */
using UnityEngine;
using DorbeRia;
using TMPro;
using UnityEngine.UI;

public class BG_ShopDialog : MonoBehaviour
{
	public Image energyFillImage;
	public TextMeshProUGUI energyText;

    private void OnEnable()
    {
		BG_EnergySystem.Instance.OnEnergyChange += UpdateEnergyAmmount;
		UpdateEnergyAmmount();
	}

	private void OnDisable()
	{
		BG_EnergySystem.Instance.OnEnergyChange -= UpdateEnergyAmmount;
	}


	void UpdateEnergyAmmount()
	{
		if (energyFillImage != null)
		{
			// The float cast keeps the division fractional: 3 of 5 energy fills 0.6 of the bar.
			energyFillImage.fillAmount = (float)BG_EnergySystem.Instance.currentEnergy / BG_EnergySystem.Instance.maxEnergy;
		}

		if(energyText != null)
        {
			energyText.text = (BG_EnergySystem.Instance.currentEnergy).ToString() ;
		}
	}
}
