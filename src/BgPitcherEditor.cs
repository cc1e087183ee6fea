/*
 * Editor helper with two inspector buttons from EasyButtons. The first builds the pitcher array
 * from pitcherHolder's children, and the second spawns under each pitcher the fill prefab matching
 * its color and fill amount. Run SetPitcherList first, set each entry's color and fillAmount, then
 * run FillPitcher.
 */
using EasyButtons;
using UnityEngine;

public class BgPitcherEditor : MonoBehaviour
{

    public enum PitcherFillAmount
    {
        Empty,
        Half,
        Quarter,
        Full
    }

    public enum PitchColor
    {
        Red,
        Yellow,
        Blue,
        Green
    }

    [System.Serializable]
    public struct Pitcher
    {
        public Transform pitcher;
        [Space]
        public PitchColor color;
        public PitcherFillAmount fillAmount;


        /// <summary>
        /// Treats whatever child sits at index 0 as the current fill, or returns null when the
        /// pitcher has no children.
        /// </summary>
        public Transform Fill
        {
            get 
            {
                if (pitcher.childCount == 0)
                    return null;
                return pitcher.GetChild(0); 
            }
        }
    }

    [System.Serializable]
    public struct PitcherFill
    {
        public GameObject pitchFill;
        public Vector3 localOffset;
        [Space]
        public PitchColor color;
        public PitcherFillAmount fillAmount;
    }

    public Transform pitcherHolder;
    public PitcherFill[] pitcherFill;
    public Pitcher[] pitcher;



    [Button]
    void SetPitcherList()
    {
        // Rebuilding resets every entry to the default Red and Empty, discarding earlier settings.
        pitcher = new Pitcher[pitcherHolder.childCount];
        for(int i = 0; i < pitcher.Length; i++)
        {
            pitcher[i] = new Pitcher();
            pitcher[i].pitcher = pitcherHolder.GetChild(i).transform;
        }
    }

    [Button]
    void FillPitcher()
    {
        for(int i = 0; i < pitcher.Length; i++)
        {
            // Removing the old fill first keeps repeated presses from stacking fills.
            // DestroyImmediate also works in edit mode.
            if(pitcher[i].Fill)
            {
                DestroyImmediate(pitcher[i].Fill.gameObject);                  
            }

            for(int j=0; j < pitcherFill.Length; j++)
            {
                // The first entry matching both color and amount is spawned at its localOffset;
                // with no match, the pitcher is left without a fill.
                if(pitcherFill[j].color == pitcher[i].color)
                {
                    if(pitcherFill[j].fillAmount == pitcher[i].fillAmount)
                    {
                        GameObject fillToSpawn = Instantiate(pitcherFill[j].pitchFill, pitcher[i].pitcher);
                        fillToSpawn.transform.localPosition = pitcherFill[j].localOffset;
                        break;
                    }
                }
            }
        }
    }
}
