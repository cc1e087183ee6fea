/*
 * Runs a combination lock: each Number is a digit wheel whose value cycles through the children of
 * its numberContainer and shows the sprite of the child at that index. Pressed locks input, maps
 * the hit collider to the wheel that owns it, steps that wheel and then calls CheckCombination.
 * That method joins every wheel's digit into one string, fires the exit reaction of the previously
 * matched combination, then fires the reaction of a newly matched one. Every path past the first
 * gate in Pressed re-enables input through EnableInputs.
 */
using UnityEngine;

public class BgEndlessNumberCombination : MiniGameInputController
{
    [System.Serializable]
    public struct Number
    {
        [Header("Button")]
        public Collider2D increase;
        public Collider2D decrease;

        [Header("Number")]
        public SpriteRenderer numberObject;
        public Transform numberContainer;

        [Space]
        public int currentNumber;

        /// <summary>
        /// Any collider other than increase counts as a decrease, so callers must pass only this
        /// wheel's own buttons, as Pressed does through GetNumberId.
        /// </summary>
        public void ChangeNumber(Collider2D coll)
        {
            if (increase == coll)
            {
                currentNumber++;
            }
            else
            {
                currentNumber--;
            }

            // Wraps around the child count: with 10 children, 9 steps up to 0 and 0 steps down to
            // 9.
            if (currentNumber < 0)
            {
                currentNumber = numberContainer.childCount - 1;
            }
            else if (currentNumber >= numberContainer.childCount)
            {
                currentNumber = 0;
            }

            numberObject.sprite = numberContainer.GetChild(currentNumber).GetComponent<SpriteRenderer>().sprite;
        }
    }

    [System.Serializable]
    public struct NumberCombination
    {
        /// <summary>
        /// Compared with the digits of all wheels joined in array order, e.g. wheels at 4, 0 and 7
        /// give "407".
        /// </summary>
        public string combination;
        public string onCombination;
        public string onCombinationExit;
        /// <summary>
        /// Marks the combination matched by the last check so its onCombinationExit fires on the
        /// next change.
        /// </summary>
        [HideInInspector] public bool isCorrect;
    }

    /// <summary>
    /// Set while a press is being processed; kept apart from canPlay, which is switched from
    /// outside through CanPlay.
    /// </summary>
    bool canClick = true;

    public bool canPlay = true;
    public bool CanPlay
    {
        get => canPlay;
        set => canPlay = value;
    }

    public Number[] number;
    public NumberCombination[] combination;

    [Space]
    public BgEventSystem onClick;

    public override void Pressed(Vector3 position, RaycastHit2D hitObject)
    {
        base.Pressed(position, hitObject);

        if (!canClick || !canPlay)
        {
            return;
        }

        // Global input is disabled before the hit checks, so each later return has to re-enable
        // it.
        canClick = false;
        InputManager.instance.DisableInputs();

        if(!hitObject)
        {
            EnableInputs(true);
            return;
        }

        int id = GetNumberId(hitObject.collider);

        //ako je objekat pogodjen, izvršavamo event onClick i mijenjamo broj
        if (id == -1)
        {
            EnableInputs(true);
            return;
        }

        onClick.InvokeEvents();
        number[id].ChangeNumber(hitObject.collider);
        //izvršavamo provjeru kombinacije
        CheckCombination();
    }

    void CheckCombination()
    {
        string currentCombination = "";

        //kreiramo trenutnu kombinaciju
        for (int i = 0; i < number.Length; i++)
        {
            currentCombination += number[i].currentNumber.ToString();
        }

        //provjeravamo da li je prethodna kombinacija bila tačna i ako jeste onda izvršavamo njen event
        for (int i = 0; i < combination.Length; i++)
        {
            // Runs before the match search, so the exit reaction of the old match always comes
            // before the enter reaction of a new one.
            if (combination[i].isCorrect)
            {
                combination[i].isCorrect = false;
                ReactionController.instance.InvokeReaction(combination[i].onCombinationExit);
                break;
            }
        }

        //provjeravamo da li je trenutna kombinacija tačna
        for (int i = 0; i < combination.Length; i++)
        {
            // Only the first entry equal to the current string fires and is flagged.
            if (combination[i].combination.Equals(currentCombination))
            {
                //ako je, izvršava se event za tu kombinaciju
                ReactionController.instance.InvokeReaction(combination[i].onCombination);
                combination[i].isCorrect = true;
                break;
            }
        }

        EnableInputs(true);
    }

    void EnableInputs(bool enable = true)
    {
        if (enable)
        {
            canClick = true;
            InputManager.instance.EnableInputs();
        }
        else
        {
            canClick = false;
            InputManager.instance.DisableInputs();
        }
    }

    //pomoćna metoda za pronalaženje indeksa klikanog broja
    int GetNumberId(Collider2D hit)
    {
        // Returns the first wheel owning the collider as either button, or -1 when none does.
        for (int i = 0; i < number.Length; i++)
        {
            if (number[i].increase == hit || number[i].decrease == hit)
            {
                return i;
            }
        }

        return -1;
    }

    public override void MiniGameSkipped(string miniGameId)
    {
        base.MiniGameSkipped(miniGameId);

        MinigameController.instance.IsMiniGameActive();
    }

    public void FinishMinigame(bool includeEvents)
    {
        if (MinigameController.instance.IsMiniGameActive())
        {
            if (includeEvents)
            {
                Debug.Log("<color=yellow>Nije bio moguc poziv Finish eventa.</color>");
            }
            MinigameController.instance.Finish();
        }
    }
}
