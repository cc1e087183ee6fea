/*
 * Serializable rule that CheckQueue applies to one queued dialog, listed in
 * UIManager.dialogConditions.
 */
using System;

[Serializable]
public class DialogCondition
{
    public DialogIDs dialog;
    public DialogConditionType conditionType;
    public bool isAdditive = false;
}
