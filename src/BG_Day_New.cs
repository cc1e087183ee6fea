using System.Collections.Generic;
#if UNITY_EDITOR
using UnityEditor;
#endif
using UnityEngine;

/// <summary>
/// Scriptable object holding tasks informations
/// </summary>
[CreateAssetMenu(fileName = "New_Day", menuName = "ScriptableObjects/New_Day", order = 1)]
public class BG_Day_New : ScriptableObject
{
    public int dayID;
    [ReadOnly]
    public bool isDone = false;

    [Space(10f)]
    public List<Bg_Tasks_New> tasks;
}
#if UNITY_EDITOR
[CustomEditor(typeof(BG_Day_New))]
public class BG_Day_New_Editor : Editor {
    public override void OnInspectorGUI() {

        serializedObject.Update();

        GUILayout.Space(10);

        DrawDefaultInspector();

        GUILayout.Space(10);

        serializedObject.ApplyModifiedProperties();
    }
}


#endif
[System.Serializable]
public class Bg_Tasks_New
{
    [Header("Daily Task")]
    public int taskID;
    public Sprite taskSprite;
    public BG_Cutscenes_New cutscene;
    public bool playOnAwake;

    public string taskName = "Next Task";
    public string taskDescription = "Task Description";
    public int taskPrice = 1;
    [ReadOnly]
    public bool isDone;
}
