/*
 * Lets a component configured in the inspector send one analytics event: FirebaseCall turns the
 * chosen type and suffix into a FirebaseAnalyticsEvents.LogDependentEvent call, with the
 * description as the event name.
 */
using UnityEngine;

public class BG_Firebase_Helper : MonoBehaviour
{
    public enum FirebaseSufix
    {
        NONE,
        CLICK,
        IMP
    }

    public enum FirebaseType
    {
        REGULAR,
        FTU
    }

    /// <summary>
    /// Passed as the event name; LogDependentEvent drops the call when this string is empty.
    /// </summary>
    public string description;
    public FirebaseType firebaseType;
    public FirebaseSufix firebaseSufix;

    public void FirebaseCall()
    {
        // REGULAR maps to LogType.RegularOnly and FTU to LogType.FtuOnly. NONE passes no suffix,
        // while CLICK and IMP pass _click and _imp, which LogEvent appends to the name.
        if (firebaseType == FirebaseType.REGULAR)
        {
            if (firebaseSufix == FirebaseSufix.NONE)
                FirebaseAnalyticsEvents.LogDependentEvent(description, FirebaseAnalyticsEvents.LogType.RegularOnly);
            else if (firebaseSufix == FirebaseSufix.CLICK)
                FirebaseAnalyticsEvents.LogDependentEvent(description, FirebaseAnalyticsEvents.LogType.RegularOnly, FirebaseAnalyticsEvents.Suffix._click);
            else if (firebaseSufix == FirebaseSufix.IMP)
                FirebaseAnalyticsEvents.LogDependentEvent(description, FirebaseAnalyticsEvents.LogType.RegularOnly, FirebaseAnalyticsEvents.Suffix._imp);
        }
        else if (firebaseType == FirebaseType.FTU)
        {
            if (firebaseSufix == FirebaseSufix.NONE)
                FirebaseAnalyticsEvents.LogDependentEvent(description, FirebaseAnalyticsEvents.LogType.FtuOnly);
            else if (firebaseSufix == FirebaseSufix.CLICK)
                FirebaseAnalyticsEvents.LogDependentEvent(description, FirebaseAnalyticsEvents.LogType.FtuOnly, FirebaseAnalyticsEvents.Suffix._click);
            else if (firebaseSufix == FirebaseSufix.IMP)
                FirebaseAnalyticsEvents.LogDependentEvent(description, FirebaseAnalyticsEvents.LogType.FtuOnly, FirebaseAnalyticsEvents.Suffix._imp);
        }
    }
}
