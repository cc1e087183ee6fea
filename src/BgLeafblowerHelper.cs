/*
 * Swaps a leaf blower between its inactive and active graphics and plays a leaves particle system.
 * The particles stop on their own 1.5 seconds after the last play request. Only one timer
 * coroutine runs at a time; a new request while it runs just resets the remaining time.
 */
using UnityEngine;

public class BgLeafblowerHelper : MonoBehaviour
{
    public GameObject inactiveGraphics;
    public GameObject activeGraphics;

    public GameObject leafblowerParticles;
    public ParticleSystem leaves;
    private float duration = 1; 

    private Coroutine leafblowerParticlesCoroutine;

    private float remainingDuration;

    public bool leavesParticlesPlaying = false;

    private Coroutine leavesCoroutine;
    private float time;

    private void OnEnable()
    {

    }

    private void OnDisable()
    {

    }

    public void SetActiveGraphics()
    {
        inactiveGraphics.SetActive(false);
        activeGraphics.SetActive(true);
    }

    public void SetInactiveGraphics()
    {
        inactiveGraphics.SetActive(true);
        activeGraphics.SetActive(false);
    }

    public void EnableLeafBlowerParticles(bool play)
    {
        if (play)
        {
            Debug.Log("Show particles");
            leavesParticlesPlaying = true;
            leaves.Play();
            // A repeated play request resets time to 1.5 s instead of starting another coroutine;
            // e.g. a request 1 s in keeps the leaves playing until 2.5 s.
            if(leavesCoroutine == null)
                leavesCoroutine = StartCoroutine(LeavesParticlesTimer());
            else
                time = 1.5f;
        }
        else
        {
            Debug.Log("Hide particles");
            // Stopping leaves the timer running, and leavesParticlesPlaying unchanged; the timer
            // calls Stop again when it runs out.
            leaves.Stop();
        }
    }

    private System.Collections.IEnumerator LeavesParticlesTimer()
    {
        time = 1.5f;

        while (time > 0)
        {
            Debug.Log("Remaining time: " + time);
            time -= Time.deltaTime;
            yield return null; // Wait for next frame
        }
        Debug.Log("Hide particles");
        leaves.Stop();
        // Clearing the handle lets the next play request start a fresh timer.
        leavesCoroutine = null;
    }
}
