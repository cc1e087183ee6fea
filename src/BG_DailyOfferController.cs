/*
 * Runs the once-per-cycle daily offer as a single persistent object whose two flags, shown and
 * available, are mirrored into PlayerPrefs as 0/1 ints on every change. Awake restores them.
 * CheckCondition consumes availability only while the offer has not been shown. StartDailyOffer
 * marks it shown. ResetDailyOffer restores both flags and clears the in-game event with id 3.
 */
using SELDELOR.ShopSystem.Core;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class BG_DailyOfferController : MonoBehaviour
{
    public static BG_DailyOfferController Instance;

    public bool dailyOfferShown;
    public bool dailyOfferAvailable;
    public bool isDailyOfferPurchase;

    public BG_IAP_ProductObject dailyOfferItem;

    private void Awake()
    {
        // A second instance destroys itself, so the first one's flags stay in use.
        if (Instance != null)
        {
            Destroy(gameObject);
            return;
        }

        Instance = this;

        if (PlayerPrefs.HasKey("DailyOfferShown"))
        {
            // Only a stored 1 reads as true; any other stored value reads as false.
            dailyOfferShown = PlayerPrefs.GetInt("DailyOfferShown") == 1 ? true : false;
        }
        else
        {
            // On first run the inspector value is persisted as is, while availability below
            // defaults to true.
            PlayerPrefs.SetInt("DailyOfferShown", (dailyOfferShown ? 1 : 0));
        }

        if (PlayerPrefs.HasKey("DailyOfferAvailable"))
        {
            dailyOfferAvailable = PlayerPrefs.GetInt("DailyOfferAvailable") == 1 ? true : false;
        }
        else
        {
            dailyOfferAvailable = true;
            PlayerPrefs.SetInt("DailyOfferAvailable", dailyOfferAvailable ? 1 : 0);
        }
    }

    public void CheckCondition()
    {
        // Example: shown=false and available=true calls ShowOffer. After that available is false,
        // so later calls do nothing until ResetDailyOffer.
        if (!dailyOfferShown && dailyOfferAvailable)
        {
            Debug.Log("Can show daily offer");
            ShowOffer();
        }
    }

    public void ShowOffer()
    { 
        dailyOfferAvailable = false;
        PlayerPrefs.SetInt("DailyOfferAvailable", dailyOfferAvailable ? 1 : 0);
    }

    public void StartDailyOffer()
    {
        dailyOfferShown = true;
        PlayerPrefs.SetInt("DailyOfferShown", dailyOfferShown ? 1 : 0);
    }

    public void ResetDailyOffer()
    {
        Debug.Log("Reseting daily offer");
        dailyOfferShown = false;
        PlayerPrefs.SetInt("DailyOfferShown", dailyOfferShown ? 1 : 0);

        dailyOfferAvailable = true;
        PlayerPrefs.SetInt("DailyOfferAvailable", dailyOfferAvailable ? 1 : 0);

        // The event is assumed to exist; its three flags are cleared, then SaveChanges persists
        // them.
        BG_IngameEvent tempEvent = BG_EventController.Instance.GetEventById(3);

        tempEvent.introDone = false;
        tempEvent.isActive = false;
        tempEvent.isCompleted = false;

        BG_EventController.Instance.SaveChanges();
    }
}
