/*
 * A slide-in progress badge bound to one event by id. When that event's progress advances, it
 * shows the matching stage icon and the old count. After 1.3 s it switches to the new count; it
 * slides to y -400 and slides back to 45 four seconds later. Timer text follows the event
 * controller's remaining-time broadcasts for the same id.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using DG.Tweening;

public class BG_ProgressIconHelper : MonoBehaviour
{
    public int id;
    public TextMeshProUGUI remainingTime, eventProgress;
    public List<GameObject> eventIcons;

    private void OnEnable()
    {
        BG_LevelStreakController.OnProgressIncrement += EventProgress;
        BG_EventController.OnRemainingTimeChange += UpdateTimer;
    }

    private void OnDisable()
    {
        BG_LevelStreakController.OnProgressIncrement -= EventProgress;
        BG_EventController.OnRemainingTimeChange -= UpdateTimer;
    }

    public void EventProgress(int eventId, int current, int target, int stage)
    {
        if (eventId != id)
            return;

        for (int i = 0; i < eventIcons.Count; i++)
        {
            eventIcons[i].SetActive(false);

            // Only the icon whose index equals stage stays active; a stage past the end of the
            // list hides them all.
            if (stage == i)
                eventIcons[i].SetActive(true);
        }

        eventProgress.SetText(current + "/" + target);
        StartCoroutine(IncrementCurrentProgress(current, target));
        ShowProgress();
    }

    public void UpdateTimer(string time, int eventId)
    {
        if (id != eventId)
            return;

        remainingTime.SetText(time);
    }

    IEnumerator IncrementCurrentProgress(int current, int target)
    {
        yield return new WaitForSeconds(1.3f);
        // The increment event carries the pre-increment value, so adding one here shows the value
        // the controller stored.
        eventProgress.SetText(current + 1 + "/" + target);
    }

    IEnumerator HideDelay()
    {
        yield return new WaitForSeconds(4f);
        HideProgressIcon();
    }

    public void ShowProgress()
    {
        gameObject.GetComponent<RectTransform>().DOAnchorPosY(-400f, 0.5f, true);
        // Each call starts its own 4 s timer, so a second call within 4 s is hidden again by the
        // first call's timer.
        StartCoroutine(HideDelay());
    }

    public void HideProgressIcon()
    {
        gameObject.GetComponent<RectTransform>().DOAnchorPosY(45f, 0.5f, true);
    }
}
