/*
 * Handles the play-level event in one of two modes chosen by isMainHub. In the hub it shows a dust
 * puff, fires the delayed event, blocks input for a duration of 2 and runs the hub's play click.
 * Elsewhere it stops the level-done particles, continues the level order, spawns the active level,
 * then runs this object's ButtonAction.
 */
using UnityEngine;

public class BgPlayButtonCheck : MonoBehaviour
{
    public bool isMainHub;
    public GameObject dustPuff;
    public BgDelayEvent mainHubDelayEvent;
    public ParticleSystem levelDoneParticleSystem;

    private void OnEnable()
    {
        BG_EventController.OnPlayLevelEvent += CheckPlay;
    }

    private void OnDisable()
    {
        BG_EventController.OnPlayLevelEvent -= CheckPlay;
    }

    public void CheckPlay()
    {
        if (isMainHub)
        {
            dustPuff.SetActive(true);
            mainHubDelayEvent.InvokeEvent();
            InputManager.instance.DisableInputsForDuration(2);
            BgMainHubDialog.instance.OnPlayClick();
        }
        else
        {
            levelDoneParticleSystem.Stop();
            LevelDoneDialog.instance.FirebaseContinueButtonClick();
            LevelOrder.instance.LevelContinue();
            LevelOrder.instance.SpawnActiveLevel();
            GetComponent<ButtonAction>().ButtonClicked();
        }
    }
}
