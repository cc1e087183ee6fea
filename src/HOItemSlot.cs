/*
 * One slot of an item list that shows its item in the form the level's HO_Type asks for.
 * ActivateItemSlotGraphic hides every graphic, turns on the plain name, scrambled name or
 * silhouette, and plays a short pop. MIX picks between plain and scrambled names at random, while
 * PAIRS and NONE change nothing.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class HOItemSlot : MonoBehaviour
{
    [ReadOnly] public bool isEmpty;

    public TextMeshProUGUI itemName, itemNameScramble, itemGroup;

    public string objectName;

    public Image itemSilhouette;

    /// <summary>
    /// Every shown case calls DisableAllGraphic first, so only one graphic is active after it.
    /// </summary>
    public void ActivateItemSlotGraphic(HO_Type hot)
    {
        switch (hot)
        {
            case HO_Type.CLASSIC:
                {
                    DisableAllGraphic();
                    itemName.gameObject.SetActive(true);
                    // The two Appends run in turn: 0.3 seconds shrinking to 0.6, then 0.3 seconds
                    // back to 1, 0.6 seconds in all.
                    DOTween.Sequence().Append(itemName.gameObject.transform.DOScale(0.6f, 0.3f)).Append(itemName.gameObject.transform.DOScale(1f, 0.3f));

                    break;
                }
            case HO_Type.SCRABBLE:
                {
                    DisableAllGraphic();
                    itemNameScramble.gameObject.SetActive(true);
                    DOTween.Sequence().Append(itemNameScramble.gameObject.transform.DOScale(0.6f, 0.3f)).Append(itemNameScramble.gameObject.transform.DOScale(1f, 0.3f));

                    break;
                }
            case HO_Type.SILHOUETTE:
                {
                    DisableAllGraphic();
                    itemSilhouette.gameObject.SetActive(true);
                    DOTween.Sequence().Append(itemSilhouette.gameObject.transform.DOScale(0.6f, 0.3f)).Append(itemSilhouette.gameObject.transform.DOScale(1f, 0.3f));

                    break;
                }
            case HO_Type.MIX:
                {
                    DisableAllGraphic();

                    // Range(0, 100) gives 0 to 99, so 0 through 49, half the values, pick the
                    // plain name.
                    if (Random.Range(0, 100) < 50)
                    {
                        itemName.gameObject.SetActive(true);
                        DOTween.Sequence().Append(itemName.gameObject.transform.DOScale(0.6f, 0.3f)).Append(itemName.gameObject.transform.DOScale(1f, 0.3f));
                    }
                    else
                    {
                        itemNameScramble.gameObject.SetActive(true);
                        DOTween.Sequence().Append(itemNameScramble.gameObject.transform.DOScale(0.6f, 0.3f)).Append(itemNameScramble.gameObject.transform.DOScale(1f, 0.3f));
                    }
                    break;
                }
            // PAIRS and NONE skip DisableAllGraphic, so whatever graphic was active before stays
            // visible.
            case HO_Type.PAIRS:
                {
                    break;
                }
            case HO_Type.NONE:
                {
                    break;
                }
        }

    }

    /// <summary>
    /// Also hides itemGroup, which no case in ActivateItemSlotGraphic turns back on.
    /// </summary>
    public void DisableAllGraphic()
    {
        itemName.gameObject.SetActive(false);
        itemNameScramble.gameObject.SetActive(false);
        itemGroup.gameObject.SetActive(false);
        itemSilhouette.gameObject.SetActive(false);
    }
}
