/*
 * A ScriptableObject asset that both configures one in-game event and holds its runtime progress.
 * The streak controller and the levels-in-row screen read and change its state flags and stage
 * list in place. They then call the event controller's SaveChanges.
 */
using MyBox;
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "Event", menuName = "TorbeNex/Event")]
public class BG_IngameEvent : ScriptableObject
{
    public int eventID;

    public string eventName;
    public ScriptableText localizedEventName;

    public string eventDescription;
    public ScriptableText localizedEventDescription;

    public bool isTimedEvent;
    [ConditionalField("isTimedEvent", false, true)]
    public long eventDuration;
    /// <summary>
    /// Unlike eventDuration, this field is always shown in the inspector, whether or not
    /// isTimedEvent is set.
    /// </summary>
    public long remainingDuration;

    public bool isNonGameplayEvent;
    public bool isSeperateDialog;
    [ConditionalField("isSeperateDialog", false, true)]
    public DialogIDs dialog;

    public bool isActive;
    public bool started;
    public bool introDone;
    public bool outroDone;
    public bool isFailed;
    public bool isCompleted;

    public bool isOneTimePurchase;
    [HideInInspector]
    public bool isPurchased;
    public bool showOnOpen;
    [HideInInspector]
    public bool rewardToCollect;

    public bool canBeExtendedDefault = true;
    public bool canBeExtended = true;

    public EventWindowsList introWindow;
    public EventWindowsList mainWindow;
    public EventWindowsList infoWindow;
    public EventWindowsList streakEnded;
    public EventWindowsList eventExpired;
    public EventWindowsList eventEnded;

    public IngameEventType eventType;

    public EventStartingCondition startingCondition;
    [ConditionalField("startingCondition", false, EventStartingCondition.LEVEL_REACHED)]
    public int activateAtLevel;

    public EventIncrementCondition incrementCondition;
    /// <summary>
    /// Stages advance strictly in list order: the streak controller only ever increments the first
    /// stage whose isCompleted is false.
    /// </summary>
    public List<BG_IngameEventStage> eventStages;
}
