/*
 * Shows the free and rate-us refill buttons when the refill controller reports them available, and
 * hides each one a second after its use handler is called. The availability check runs only on
 * enable and only switches buttons on.
 */
using UnityEngine;
using UnityEngine.UI;

public class BgEnergyShopController : MonoBehaviour
{
    public GameObject buttonSmall;
    public GameObject buttonMedium;
    public GameObject buttonBig;
    public GameObject buttonFree;
    public GameObject buttonRateUs;
    
    public ScrollRect scrollRect;
    
    void OnEnable()
    {
        if (BgRefillController.Instance.freeEnergyRefillAvailable)
        {
            buttonFree.SetActive(true);
            Debug.Log("Free Refill Button Active");
        }
        
        if (BgRefillController.Instance.rateUsEnergyRefillAvailable)
        {
            buttonRateUs.SetActive(true);
            Debug.Log("Rate Us Refill Button Active");
        }
    }

    public void OnRefillUse()
    {
        StartCoroutine(RefillUseDelay());
    }

    private System.Collections.IEnumerator RefillUseDelay()
    {
        // Waits one second of scaled time before hiding the button.
        yield return new WaitForSeconds(1f);
        buttonFree.SetActive(false);
    }
    
    public void OnRateUsUse()
    {
        StartCoroutine(RateUsUseDelay());
    }
    
    private System.Collections.IEnumerator RateUsUseDelay()
    {
        yield return new WaitForSeconds(1f);
        buttonRateUs.SetActive(false);
    }
    
}
