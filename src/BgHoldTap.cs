/*
 * Counts taps on several objects, each tap lighting the next lamp in that object's list, and
 * finishes when every object's tap count equals its correctTapAmount. Pressed finds the tapped
 * object, advances its pressedNum and calls FinishCheck, which also reopens input through
 * canClick. Lamps light with FadeIn or FadeOut depending on onTap and are reversed with the other
 * call.
 */
using UnityEngine;

public class BgHoldTap : MiniGameInputController
{
    /// <summary>
    /// Tap state for one object. pressedNum counts taps since the last wrap and ranges from 0 to
    /// lampToFade.Length.
    /// </summary>
    [System.Serializable]
    public struct Hold
    {
        public GameObject obj;
        public int correctTapAmount;
        public BgSpriteFader[] lampToFade;
        public BgEventSystem onWrong;
        public BgEventSystem onCorrect;
        [HideInInspector]
        public int pressedNum;
    }

    public enum OnTapType
    {
        FadeIn,
        FadeOut
    }
    [Header("BG tap hold")]

    public OnTapType onTap; 
    public bool fadeAllOnFinish = true;
    /// <summary>
    /// Cleared on every press. It is set again only when the press missed every object or when
    /// FinishCheck finds the game unfinished, so no tap registers after the finish.
    /// </summary>
    bool canClick = true;
    [Space]
    public Hold[] objToHold;
    [Space]
    public BgEventSystem onClick;
    public BgEventSystem onFinish;

    


    public override void Pressed(Vector3 position, RaycastHit2D hitObject)
    {
        base.Pressed(position, hitObject);
        if (!canClick || hitObject.transform == null)
            return;
        canClick = false;
        for (int i = 0; i < objToHold.Length; i++)
        {                                                        //on pressed item
            if(objToHold[i].obj == (hitObject.transform.gameObject))
            {
                onClick.InvokeEvents();
                // One tap past the last lamp wraps the count: every lamp is reversed and
                // pressedNum becomes -1, so the increment below lands on 0. Example with three
                // lamps: taps one to three light lamps 0, 1 and 2 (pressedNum 1, 2, 3), and the
                // fourth tap clears them all and sets pressedNum to 0.
                if(objToHold[i].pressedNum == objToHold[i].lampToFade.Length)
                {
                    for(int j=objToHold[i].lampToFade.Length-1;j>= 0; j--)
                    {
                        if (onTap == OnTapType.FadeIn)
                        {
                            objToHold[i].lampToFade[j].FadeOut(false);
                        }
                        else
                        {
                            objToHold[i].lampToFade[j].FadeIn(false);
                        }
                    }
                    objToHold[i].pressedNum = -1;
                }
                else
                {
                    if(onTap == OnTapType.FadeIn)
                    {
                        objToHold[i].lampToFade[objToHold[i].pressedNum].FadeIn(true);
                    }
                    else
                    {
                        objToHold[i].lampToFade[objToHold[i].pressedNum].FadeOut(true);
                    }
                    
                }
                objToHold[i].pressedNum++;
                FinishCheck();
                return;
            }
        }
        canClick = true;
    }

    void FinishCheck()
    {
        for(int i = 0; i < objToHold.Length; i++)
        {
            // Any object whose count differs keeps the game running. Because the count wraps,
            // correctTapAmount must lie between 0 and lampToFade.Length to be reachable.
            if(objToHold[i].correctTapAmount != objToHold[i].pressedNum)
            {
                canClick = true;
                return;
            }
        }
        
        // On success the lamps are optionally reversed with fading, every object's onCorrect
        // fires, then onFinish fires, and the end is reported when a MinigameObject is attached.
        if (fadeAllOnFinish)
        {
            for(int i = 0; i < objToHold.Length; i++)
            {
                for(int j = 0; j < objToHold[i].lampToFade.Length; j++)
                {
                    if (onTap == OnTapType.FadeIn)
                    {
                        objToHold[i].lampToFade[j].FadeOut(true);
                    }
                    else
                    {
                        objToHold[i].lampToFade[j].FadeIn(true);
                    }
                }
            }
        }
        for (int i = 0; i < objToHold.Length; i++)
        {
            objToHold[i].onCorrect.InvokeEvents();
        }
        onFinish.InvokeEvents();

        if(GetComponent<MinigameObject>())
        {
            MinigameController.instance.SetEndFinish(GetComponent<MinigameObject>());
        }
    }

    public override void MiniGameSkipped(string miniGameId)
    {
        base.MiniGameSkipped(miniGameId);
        MinigameController.instance.IsMiniGameActive();
    }

    /// <summary>
    /// Ends the game from outside through MinigameController when a game is active, firing onFinish
    /// first if includeEvents is set.
    /// </summary>
    public void FinishMinigame(bool includeEvents)
    {
        if (MinigameController.instance.IsMiniGameActive())
        {
            if (includeEvents)
            {
                onFinish.InvokeEvents();
            }

            MinigameController.instance.Finish();
        }
    }
}
