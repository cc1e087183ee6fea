/*
 * Holds the product and economy reward for the more-games offer, reachable through a static
 * instance set in Awake.
 */
using UnityEngine;

public class BgMoreGamesReward : MonoBehaviour
{
    public static BgMoreGamesReward Instance;

    public SELDELOR.ShopSystem.Core.BG_IAP_ProductObject moreGamesReward;

    // economy item that will handle the reward
    public Economy.Rewards.RewardableItem rewardItem;
    
    public bool isMoreGamesReward;

    private void Awake()
    {
        Instance = this;
    }
}
