/*
 * Plays the chest-opening reward sequence for a dialog and grants its reward, driven by Animator
 * events forwarded through the helper component. OnEnable picks the reward source from flags on
 * shared singletons, in the order event, special offer, daily offer, more games, then the plain
 * daily reward. It then fills the icon list and amount labels and fires the chest trigger.
 * Animation events later call PlayRewardAnimation, RewardItem, PlayChestSound and
 * AnimatorBackToDefaultState. OnDisable clears the source flags, so RewardItem has to run while
 * the object is still enabled or it falls through to the daily reward.
 */
using System.Collections;
using System.Collections.Generic;
using SELDELOR.ShopSystem.Editable;
using Economy;
using Economy.Rewards;
using Spine.Unity;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class BgDailyRewardAnimationController : MonoBehaviour
{
    /// <summary>
    /// Set in Awake, so it holds the most recently awakened controller.
    /// </summary>
    public static BgDailyRewardAnimationController instance;
    
    public Animator animator;
    public Animator energyAnimator;
    public Animator coinsAnimator;
    public Animator hintAnimator;
    public Animator skipAnimator;
    public Animator timeAnimator;
    
    /// <summary>
    /// True from OnEnable until the first AnimatorBackToDefaultState call, so the end-of-dialog
    /// coroutine starts once per showing even if the reset event fires again.
    /// </summary>
    bool animationPlaying;
    
    /// <summary>
    /// Icon names to animate; PlayRewardAnimation matches them against energy, coins, hint, skip
    /// and time and ignores any other string.
    /// </summary>
    private List<string> rewardAnimations;
    
    void Awake()
    {
        instance = this;
    }

    void OnEnable()
    {
        // The day number chooses both the icon set and the chest size; the non-daily branches
        // below overwrite it.
        int day = DailyRewardController.instance.day;
        if (BG_EventController.Instance.isEventReward)
        {
            // For event rewards the collect index replaces the day, so index 5 also selects the
            // medium chest further down and 6 the big one.
            day = BG_EventController.Instance.collectRewardIndex;
            switch (day)
            {
                case 1:
                    rewardAnimations = new List<string>();
                    rewardAnimations.Add("hint");
                    break;

                case 5:
                    rewardAnimations = new List<string>();
                    rewardAnimations.Add("time");
                    break;

                case 6:
                    rewardAnimations = new List<string>();
                    rewardAnimations.Add("energy");
                    rewardAnimations.Add("skip");
                    break;
            }
            
            SetEventRewardAmount();
        }
        else if (BG_SpecialOfferController.Instance.isSpecialOfferPurchase)
        {
            // Special offer purchases animate all five icons.
            rewardAnimations = new List<string>();
            rewardAnimations.Add("coins");
            rewardAnimations.Add("time");
            rewardAnimations.Add("hint");
            rewardAnimations.Add("skip");
            rewardAnimations.Add("energy");
            
            // Forcing day 6 makes every special offer purchase open the big chest.
            day = 6;
            SetSpecialOfferPurchaseAmount();
        }
        else if (BG_DailyOfferController.Instance.isDailyOfferPurchase)
        {
            rewardAnimations = new List<string>();
            rewardAnimations.Add("time");
            rewardAnimations.Add("hint");
            rewardAnimations.Add("energy");
            
            // Daily offer purchases also open the big chest, with three icons.
            day = 6;
            SetDailyOfferPurchaseAmount();
        }
        else if(BgMoreGamesReward.Instance.isMoreGamesReward)
        {
            rewardAnimations = new List<string>();
            rewardAnimations.Add("coins");
            
            // Day 1 gives the small chest for the coins-only more-games reward.
            day = 1;
            SetMoreGamesRewardAmount();
        }
        else
        {
            // Days 1 to 5 each get their own icon set; the amounts come from the current daily
            // reward.
            switch (day)
            {
                case 1:
                    rewardAnimations = new List<string>();
                    rewardAnimations.Add("energy");
                    break;
             
                case 2:
                    rewardAnimations = new List<string>();
                    rewardAnimations.Add("time");
                    break;
                
                case 3:
                    rewardAnimations = new List<string>();
                    rewardAnimations.Add("coins");
                    break;

                case 4:
                    rewardAnimations = new List<string>();
                    rewardAnimations.Add("hint");
                    rewardAnimations.Add("time");
                    break;

                case 5:
                    rewardAnimations = new List<string>();
                    rewardAnimations.Add("energy");
                    break;
            }

            SetDailyRewardAmount();
        }

        // Days 1 to 4 share the small chest, 5 is medium and 6 is big; any other value sets no
        // trigger, though animationPlaying is still set.
        switch (day)
        {
            case 1:
                animator.SetTrigger("small_chest");
                break;

            case 2:
                animator.SetTrigger("small_chest");
                break;

            case 3:
                animator.SetTrigger("small_chest");
                break;

            case 4:
                animator.SetTrigger("small_chest");
                break;
             
            case 5:
                animator.SetTrigger("medium_chest");
                break;

            case 6:
                animator.SetTrigger("big_chest");
                break;
        }

        animationPlaying = true;
    }

    /// <summary>
    /// Clears every source flag, so the next showing uses the daily reward unless a flag is set
    /// again before it is enabled.
    /// </summary>
    private void OnDisable()
    {
        if (BG_EventController.Instance.isEventReward)
        {
            BG_EventController.Instance.isEventReward = false;
        }
        
        if (BG_SpecialOfferController.Instance.isSpecialOfferPurchase)
        {
            BG_SpecialOfferController.Instance.isSpecialOfferPurchase = false;
        }
        
        if (BG_DailyOfferController.Instance.isDailyOfferPurchase)
        {
            BG_DailyOfferController.Instance.isDailyOfferPurchase = false;
        }
        
        if(BgMoreGamesReward.Instance.isMoreGamesReward)
        {
            BgMoreGamesReward.Instance.isMoreGamesReward = false;
        }
    }

    /// <summary>
    /// Set chest triggers to default state and call end animation
    /// Cannot use ResetTrigger() before SetTrigger due to it returning to default state before End Animation is called, so no animation is played
    /// </summary>
    public void AnimatorBackToDefaultState()
    {
        // Clears pending triggers on the chest animator and all five icon animators so the next
        // showing starts from the default state.
        animator.ResetTrigger("small_chest");
        animator.ResetTrigger("medium_chest");
        animator.ResetTrigger("big_chest");
        
        energyAnimator.ResetTrigger("reward_animation");
        coinsAnimator.ResetTrigger("reward_animation");
        hintAnimator.ResetTrigger("reward_animation");
        skipAnimator.ResetTrigger("reward_animation");
        timeAnimator.ResetTrigger("reward_animation");
        
        if (animationPlaying)
        {
            animationPlaying = false;
            EndAnimation();
        }
    }
    
    public void EndAnimation()
    {
        // Run as a coroutine so the hub can be shown after a delay rather than in the same frame.
        StartCoroutine(EndAnimationCoroutine());
    }

    public void PlayRewardAnimation()
    {
        // Fires each listed icon once; rewardAnimations is only built in OnEnable, so this depends
        // on the object having been enabled first.
        foreach (var reward in rewardAnimations)
        {
            switch (reward)
            {
                case "energy":
                    energyAnimator.SetTrigger("reward_animation");
                    break;
             
                case "coins":
                    coinsAnimator.SetTrigger("reward_animation");
                    break;
                
                case "hint":
                    hintAnimator.SetTrigger("reward_animation");
                    break;

                case "skip":
                    skipAnimator.SetTrigger("reward_animation");
                    break;

                case "time":
                    timeAnimator.SetTrigger("reward_animation");
                    break;
            }
        }
    }

    public void RewardItem()
    {
        // The order here differs from OnEnable: both offer flags return without granting anything,
        // and the more-games flag is checked before the event flag.
        if (BG_SpecialOfferController.Instance.isSpecialOfferPurchase)
        {
            return;
        }
        
        if (BG_DailyOfferController.Instance.isDailyOfferPurchase)
        {
            return;
        }
       
        if(BgMoreGamesReward.Instance.isMoreGamesReward)
        {
            EconomyManager.instance.RewardItem(BgMoreGamesReward.Instance.rewardItem);
            return;
        }
        
        if (BG_EventController.Instance.isEventReward)
        {
            EconomyManager.instance.RewardItem(BG_EventController.Instance.currentReward);
        }
        else
        {
            EconomyManager.instance.RewardItem(DailyRewardController.instance.currentReward);    
        }
    }

    public void PlayChestSound()
    {
        SoundManager.instance.PlaySound(SoundItem.chest_cq);
    }

    /// <summary>
    /// Closes the animation dialog, waits 0.3 seconds of scaled time, then shows the main hub; each
    /// invoke is skipped when its event is null.
    /// </summary>
    IEnumerator EndAnimationCoroutine()
    {
        UIManager.instance.closeDialog?.Invoke(DialogIDs.DailyRewardAnimationDialog);
        yield return new WaitForSeconds(0.3f);
        UIManager.instance.showDialog?.Invoke(DialogIDs.MainHub);
    }

    /// <summary>
    /// Activates the named chest and queues its open, idle-open and close clips on track 0, each
    /// non-looping and queued to follow the previous one; strings other than small, medium and big
    /// do nothing.
    /// </summary>
    public void PlayChestSpineAnimation(string chest)
    {
        switch (chest)
        {
            case "small":
                Debug.Log("SPINE Case small");
                smallChest.SetActive(true);
                Debug.Log("SPINE Set chest to active");
                // The true argument lets the search find a SkeletonGraphic on an inactive child.
                SkeletonGraphic anim = smallChest.GetComponentInChildren<SkeletonGraphic>(true);
                Debug.Log("SPINE Get component in children");
                anim.AnimationState.SetAnimation(0, "chest_open", false);
                Debug.Log("SPINE Play animation");
                anim.AnimationState.AddAnimation(0, "chest_idle_open", false, 0);
                anim.AnimationState.AddAnimation(0, "chest_close", false, 0);
                break;

            case "medium":
                mediumChest.SetActive(true);
                SkeletonGraphic animm = mediumChest.GetComponentInChildren<SkeletonGraphic>(true);
                animm.AnimationState.SetAnimation(0, "chest_open", false);
                animm.AnimationState.AddAnimation(0, "chest_idle_open", false, 0);
                animm.AnimationState.AddAnimation(0, "chest_close", false, 0);
                break;

            case "big":
                bigChest.SetActive(true);
                SkeletonGraphic animb = bigChest.GetComponentInChildren<SkeletonGraphic>(true);
                animb.AnimationState.SetAnimation(0, "chest_open", false);
                animb.AnimationState.AddAnimation(0, "chest_idle_open", false, 0);
                animb.AnimationState.AddAnimation(0, "chest_close", false, 0);
                break;
        }
    }
    
    /// <summary>
    /// Labels written by the amount setters as a plus sign followed by the number.
    /// </summary>
    public TextMeshProUGUI energyRewardAmount;
    public TextMeshProUGUI coinRewardAmount;
    public TextMeshProUGUI hintRewardAmount;
    public TextMeshProUGUI skipRewardAmount;
    public TextMeshProUGUI timeRewardAmount;
    
    public GameObject smallChest;
    public GameObject mediumChest;
    public GameObject bigChest;

    /// <summary>
    /// Walks the current daily reward entries and writes the amount into the label for each item
    /// type; with two entries of one type the later wins, e.g. Coins 50 then Coins 20 shows +20,
    /// and types absent from the reward leave their label untouched.
    /// </summary>
    public void SetDailyRewardAmount()
    {
        for (int i = 0; i < DailyRewardController.instance.currentReward.rewards.Count; i++)
        {
            if (DailyRewardController.instance.currentReward.rewards[i].itemType == RewardableItem.OneReward.ItemType.Energy)
            {
                energyRewardAmount.SetText("+" + DailyRewardController.instance.currentReward.rewards[i].amount);
            }

            if (DailyRewardController.instance.currentReward.rewards[i].itemType == RewardableItem.OneReward.ItemType.Coins)
            {
                coinRewardAmount.SetText("+" + DailyRewardController.instance.currentReward.rewards[i].amount);
            }

            if (DailyRewardController.instance.currentReward.rewards[i].itemType == RewardableItem.OneReward.ItemType.Hints)
            {
                hintRewardAmount.SetText("+" + DailyRewardController.instance.currentReward.rewards[i].amount);
            }

            if (DailyRewardController.instance.currentReward.rewards[i].itemType == RewardableItem.OneReward.ItemType.Skips)
            {
                skipRewardAmount.SetText("+" + DailyRewardController.instance.currentReward.rewards[i].amount);
            }

            if (DailyRewardController.instance.currentReward.rewards[i].itemType == RewardableItem.OneReward.ItemType.Time)
            {
                timeRewardAmount.SetText("+" + DailyRewardController.instance.currentReward.rewards[i].amount);
            }
        }
    }
    
    /// <summary>
    /// Same matching as the daily version, reading the event's current reward instead.
    /// </summary>
    public void SetEventRewardAmount()
    {
        for (int i = 0; i < BG_EventController.Instance.currentReward.rewards.Count; i++)
        {
            if (BG_EventController.Instance.currentReward.rewards[i].itemType == RewardableItem.OneReward.ItemType.Energy)
            {
                energyRewardAmount.SetText("+" + BG_EventController.Instance.currentReward.rewards[i].amount);
            }

            if (BG_EventController.Instance.currentReward.rewards[i].itemType == RewardableItem.OneReward.ItemType.Coins)
            {
                coinRewardAmount.SetText("+" + BG_EventController.Instance.currentReward.rewards[i].amount);
            }

            if (BG_EventController.Instance.currentReward.rewards[i].itemType == RewardableItem.OneReward.ItemType.Hints)
            {
                hintRewardAmount.SetText("+" + BG_EventController.Instance.currentReward.rewards[i].amount);
            }

            if (BG_EventController.Instance.currentReward.rewards[i].itemType == RewardableItem.OneReward.ItemType.Skips)
            {
                skipRewardAmount.SetText("+" + BG_EventController.Instance.currentReward.rewards[i].amount);
            }

            if (BG_EventController.Instance.currentReward.rewards[i].itemType == RewardableItem.OneReward.ItemType.Time)
            {
                timeRewardAmount.SetText("+" + BG_EventController.Instance.currentReward.rewards[i].amount);
            }
        }
    }
    
    /// <summary>
    /// Reads amounts from the special offer's product array, matching on the product type enum
    /// rather than reward item types.
    /// </summary>
    public void SetSpecialOfferPurchaseAmount()
    {
        for (int i = 0; i < BG_SpecialOfferController.Instance.specialOfferItem.productData.products.Length; i++)
        {
            if (BG_SpecialOfferController.Instance.specialOfferItem.productData.products[i].productType ==
                BG_IAP_ProductData.ProductType.ENERGY)
            {
                energyRewardAmount.SetText("+" +
                                           BG_SpecialOfferController.Instance.specialOfferItem.productData.products[i]
                                               .amount);
            }

            if (BG_SpecialOfferController.Instance.specialOfferItem.productData.products[i].productType ==
                BG_IAP_ProductData.ProductType.COINS)
            {
                coinRewardAmount.SetText("+" +
                                         BG_SpecialOfferController.Instance.specialOfferItem.productData.products[i]
                                             .amount);
            }

            if (BG_SpecialOfferController.Instance.specialOfferItem.productData.products[i].productType ==
                BG_IAP_ProductData.ProductType.HINT)
            {
                hintRewardAmount.SetText("+" +
                                         BG_SpecialOfferController.Instance.specialOfferItem.productData.products[i]
                                             .amount);
            }

            if (BG_SpecialOfferController.Instance.specialOfferItem.productData.products[i].productType ==
                BG_IAP_ProductData.ProductType.SKIP)
            {
                skipRewardAmount.SetText("+" +
                                         BG_SpecialOfferController.Instance.specialOfferItem.productData.products[i]
                                             .amount);
            }

            if (BG_SpecialOfferController.Instance.specialOfferItem.productData.products[i].productType ==
                BG_IAP_ProductData.ProductType.TIME)
            {
                timeRewardAmount.SetText("+" +
                                         BG_SpecialOfferController.Instance.specialOfferItem.productData.products[i]
                                             .amount);
            }
        }
    }
    
    /// <summary>
    /// Mirrors the special offer version for the daily offer's product array.
    /// </summary>
    public void SetDailyOfferPurchaseAmount()
    {
        for (int i = 0; i < BG_DailyOfferController.Instance.dailyOfferItem.productData.products.Length; i++)
        {
            if (BG_DailyOfferController.Instance.dailyOfferItem.productData.products[i].productType ==
                BG_IAP_ProductData.ProductType.ENERGY)
            {
                energyRewardAmount.SetText("+" +
                                           BG_DailyOfferController.Instance.dailyOfferItem.productData.products[i]
                                               .amount);
            }

            if (BG_DailyOfferController.Instance.dailyOfferItem.productData.products[i].productType ==
                BG_IAP_ProductData.ProductType.COINS)
            {
                coinRewardAmount.SetText("+" +
                                         BG_DailyOfferController.Instance.dailyOfferItem.productData.products[i]
                                             .amount);
            }

            if (BG_DailyOfferController.Instance.dailyOfferItem.productData.products[i].productType ==
                BG_IAP_ProductData.ProductType.HINT)
            {
                hintRewardAmount.SetText("+" +
                                         BG_DailyOfferController.Instance.dailyOfferItem.productData.products[i]
                                             .amount);
            }

            if (BG_DailyOfferController.Instance.dailyOfferItem.productData.products[i].productType ==
                BG_IAP_ProductData.ProductType.SKIP)
            {
                skipRewardAmount.SetText("+" +
                                         BG_DailyOfferController.Instance.dailyOfferItem.productData.products[i]
                                             .amount);
            }

            if (BG_DailyOfferController.Instance.dailyOfferItem.productData.products[i].productType ==
                BG_IAP_ProductData.ProductType.TIME)
            {
                timeRewardAmount.SetText("+" +
                                         BG_DailyOfferController.Instance.dailyOfferItem.productData.products[i]
                                             .amount);
            }
        }
    }

    /// <summary>
    /// Only coin products are written, matching the single coins icon queued in OnEnable.
    /// </summary>
    public void SetMoreGamesRewardAmount()
    {
        for (int i = 0; i < BgMoreGamesReward.Instance.moreGamesReward.productData.products.Length; i++)
        {
            if (BgMoreGamesReward.Instance.moreGamesReward.productData.products[i].productType == BG_IAP_ProductData.ProductType.COINS)
            {
                coinRewardAmount.SetText("+" + BgMoreGamesReward.Instance.moreGamesReward.productData.products[i].amount);
            }
        }
    }
}
