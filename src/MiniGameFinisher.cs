/*
 * At Start, picks the MinigameObject in the scene whose interactable name equals minigameName, the
 * last match winning; Finish hands it to MinigameController.SetEndFinish and does nothing when
 * none matched.
 */
using UnityEngine;

public class MiniGameFinisher : MonoBehaviour
{
    public string minigameName;
 
    public MinigameObject minigame;
    // Start is called before the first frame update
    void Start()
    {
        var mgs = FindObjectsOfType<MinigameObject>();
        foreach(var mg in mgs)
        {
            if (mg.GetInteractableName().Equals(minigameName))
            {
                minigame = mg;
            }
        }
    }

    public void Finish()
    {
        if (minigame != null)
            MinigameController.instance.SetEndFinish(minigame);
    }
}
