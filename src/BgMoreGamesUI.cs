/*
 * Shows either a reward button or a link button for one promoted game, depending on whether a
 * per-game PlayerPrefs key exists. The first click opens the link, writes the key, grants the
 * reward through the helper and switches to the link button.
 */
using UnityEngine;
using UnityEngine.UI;

public class BgMoreGamesUI : MonoBehaviour
{
    public string url;
    public string gameName;
    public bool rewardGiven;
    public GameObject rewardButton;
    public GameObject linkButton;
    public BG_SpecialOfferHelper helper;

    private void OnEnable()
    {
        if (PlayerPrefs.HasKey("moreGamesRewardGiven" + gameName))
        {
            rewardGiven = true;
        }
        else
        {
            rewardGiven = false;
        }

        if (rewardGiven == false)
        {
            rewardButton.SetActive(true);
            linkButton.SetActive(false);
        }
        else
        {
            rewardButton.SetActive(false);
            linkButton.SetActive(true);
        }
    }

    public void MoreGamesButtonClick()
    {
        if (rewardGiven == false)
        {
            Application.OpenURL(url);
            // OnEnable checks only whether this key exists, not the value stored in it.
            PlayerPrefs.SetInt("moreGamesRewardGiven" + gameName, rewardGiven == true ? 1 : 0);

            helper.MoreGamesReward();
            rewardGiven = true;

            rewardButton.SetActive(false);
            linkButton.SetActive(true);
        }
        else
        {
            Application.OpenURL(url);
        }
    }
}
