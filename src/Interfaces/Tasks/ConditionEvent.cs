/*
 * Twelve event kinds with implicit numbering, so reordering members changes the number each name
 * maps to.
 */
namespace Interfaces.Tasks
{
    public enum ConditionEvent
    {
        Clicked,
        Collected,
        Selected,
        Deselected,
        DroppedOn,
        StayInTime,
        StayOnMove,
        CompleteMiniGame,
        CompleteKeypad,
        OpenZoomZone,
        Shaken,
        MiniGameSkipped
    }
}
