/*
 * Shows achievement pop-ups one at a time. While the component is enabled, ShowNotification
 * listens to AchievementController.OnAchievementNotification. If nothing is on screen, it fills
 * the text and icon and plays the show trigger; if a pop-up is already up, it queues the data
 * instead. HideNotification closes the pop-up after three seconds, then passes the next queued
 * entry back through ShowNotification, so the queue drains one entry per cycle. The
 * currentlyShowingNotification flag and the hideCoroutine handle decide whether a call displays or
 * queues.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class AchievementNotification : MonoBehaviour
{
    public Animator notificationAnimator;
    public TextMeshProUGUI title, description;
    public Image icon;
    /// <summary>
    /// Null when no auto-hide timer is pending, which is how the click handler tells whether there
    /// is a timer to stop.
    /// </summary>
    Coroutine hideCoroutine = null;
    Queue<NotificationInfo> notificationQueue;
    bool currentlyShowingNotification = false;

    private void OnEnable()
    {
        AchievementController.OnAchievementNotification += ShowNotification;
        // The queue is created only once, so entries still waiting when the object is disabled
        // remain after it is re-enabled.
        if (notificationQueue == null)
        {
            notificationQueue = new Queue<NotificationInfo>();
        }
    }

    private void OnDisable()
    {
        AchievementController.OnAchievementNotification -= ShowNotification;
    }

    public void ShowNotification(string title, string description, Sprite icon)
    {
        // Both triggers are cleared first so one left set by an earlier show or close cannot fire
        // on top of this call.
        notificationAnimator.ResetTrigger("ShowDialog");
        notificationAnimator.ResetTrigger("CloseDialog");
        Debug.Log("Show achievement notification");
        if (currentlyShowingNotification)
        {
            NotificationInfo newNotification = new NotificationInfo();
            newNotification.title = title;
            newNotification.desc = description;
            newNotification.icon = icon;
            notificationQueue.Enqueue(newNotification);
        }
        else
        {
            SetUIText(title, description, icon);
            notificationAnimator.SetTrigger("ShowDialog");
            SoundManager.instance.PlaySound(SoundItem.notification_achievement);
            currentlyShowingNotification = true;
            hideCoroutine = StartCoroutine(HideNotification());
        }
    }

    IEnumerator HideNotification()
    {
        yield return new WaitForSeconds(3);
        Debug.Log("Hiding notification over time");
        notificationAnimator.SetTrigger("CloseDialog");
        currentlyShowingNotification = false;
        hideCoroutine = null;

        //showing queued up notifications, if there are any
        if(notificationQueue.Count>0)
        {
            // The flag was cleared just above, so this call displays the entry instead of queueing
            // it again, and it starts a fresh three-second timer.
            NotificationInfo notification = notificationQueue.Dequeue();
            ShowNotification(notification.title, notification.desc, notification.icon);
        }
    }
    public void SetUIText(string title, string description, Sprite icon)
    {
        this.title.SetText(title);
        this.description.SetText(description);
        this.icon.sprite = icon;
        this.icon.preserveAspect = true;
    }

    public void OnClickHideNotification()
    {
        Debug.Log("Hide notification on click");
        // Stopping the timer and clearing the flag lets the next incoming notification display at
        // once; queued entries are not dequeued here.
        if (hideCoroutine != null)
        {
            StopCoroutine(hideCoroutine);
            hideCoroutine = null;
            currentlyShowingNotification = false;
            notificationAnimator.SetTrigger("CloseDialog");
        }
        else
        {
            notificationAnimator.SetTrigger("CloseDialog");
        }
    }

    /// <summary>
    /// Holds one waiting notification's title, description and icon until it can be displayed.
    /// </summary>
    private class NotificationInfo
    {
        public string title;
        public string desc;
        public Sprite icon;
    }
}
