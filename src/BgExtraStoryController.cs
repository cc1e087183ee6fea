/*
 * Plays a bonus story chapter page by page with a typewriter effect. On enable it reads the
 * chapter id from BgBonusChapterController, shows the Beth portrait for ids 0–4 and Ana for any
 * other id, and starts printing the first screen. The finish button shows the whole page at once.
 * The continue button either starts the next screen or, on the last one, finishes the task and
 * returns to the main hub. extraStoryChapterDone is false while the dialog is enabled and set true
 * when it is disabled.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class BgExtraStoryController : MonoBehaviour
{
    public static BgExtraStoryController Instance;

    [Range(0.0f, 1.0f)] public float textPrintSpeed;
    public Button finishTextButton;
    public Button continueButton;

    public TextMeshProUGUI textBox;
    public List<StoryChapter> chapters;
    public GameObject Beth;
    public GameObject Ana;

    private string finishedText;
    private Coroutine textPrintCoroutine;
    private int pageIndex = 0;

    private void OnEnable()
    {
        Debug.Log("Extra Story Controller");
        BgBonusChapterController.Instance.extraStoryChapterDone = false;
        // Each opening restarts at the first screen of the chapter.
        pageIndex = 0;
        Debug.Log("Showing bonus chapter id: " + BgBonusChapterController.Instance.currentChapterID);

        if (BgBonusChapterController.Instance.currentChapterID >= 0 &&
            BgBonusChapterController.Instance.currentChapterID <= 4)
        {
            Beth.SetActive(true);
            Ana.SetActive(false);
        }
        else
        {
            Beth.SetActive(false);
            Ana.SetActive(true);
        }

        ShowText();
    }

    private void OnDisable()
    {
        BgBonusChapterController.Instance.extraStoryChapterDone = true;
    }

    public void ShowText()
    {
        Debug.Log("Show Text -> Extra Story controller");
        // ContinueButtonClick reads this index too, so ShowText must run before it.
        index = BgBonusChapterController.Instance.currentChapterID;

        textPrintCoroutine = StartCoroutine(ShowTextCoroutine(chapters[index].screens[pageIndex]));
    }

    private int index = -1;

    IEnumerator ShowTextCoroutine(ChapterScreen screen)
    {
        Debug.Log("Show text coroutine -> BgExtraStoryController");
        string printedText = "";
        // Kept so FinishTextPrint can show the full page without waiting for the loop.
        finishedText = screen.localizedText.textData;
        textBox.text = printedText;

        int startingCharAmmout = 0;
        continueButton.interactable = false;
        finishTextButton.gameObject.SetActive(true);
        yield return new WaitForSeconds(0.5f);
        while (startingCharAmmout < screen.localizedText.textData.Length)
        {
            // textPrintSpeed is seconds per character; at 0.05, a 200-character page takes about
            // 10 s after the initial 0.5 s delay.
            yield return new WaitForSeconds(textPrintSpeed);
            printedText += screen.localizedText.textData.ToCharArray()[startingCharAmmout];
            textBox.text = printedText;
            startingCharAmmout++;
        }

        finishTextButton.gameObject.SetActive(false);
        continueButton.interactable = true;
    }

    public void FinishTextPrint()
    {
        // Stopping the coroutine skips its ending, so the button states it would have set are set
        // here instead.
        StopCoroutine(textPrintCoroutine);
        textBox.text = finishedText;
        finishedText = "";
        finishTextButton.gameObject.SetActive(false);
        continueButton.interactable = true;
        InputManager.instance.DisableInputsForDuration(0.5f);
    }

    public void ContinueButtonClick()
    {
        if (SoundManager.instance != null)
        {
            SoundManager.instance.PlaySound(SoundItem.ButtonRegular);
        }

        // The current screen's hasNextScreen decides whether to advance; the last screen of a
        // chapter must have it false, or pageIndex runs past the list.
        if (chapters[index].screens[pageIndex].hasNextScreen)
        {
            pageIndex++;
            textPrintCoroutine = StartCoroutine(ShowTextCoroutine(chapters[index].screens[pageIndex]));
        }
        else
        {
            BgDayController.instance.FinishTask("Extra story continue button");
            UIManager.instance.closeDialog?.Invoke(DialogIDs.ExtraStoryDialog);
            UIManager.instance.showDialog?.Invoke(DialogIDs.MainHub);
        }
    }
}

[System.Serializable]
public class StoryChapter
{
    public List<ChapterScreen> screens;
}

[System.Serializable]
public class ChapterScreen
{
    [TextArea(10, 15)] public string ScreenText;
    public ScriptableText localizedText;
    public bool hasNextScreen;
}
