/*
 * Keeps a leaves particle system at the leaf blower's position and plays it while leaf blower
 * collision events arrive from BgCollisionDetection or BGMaskEraser. Each play event keeps the
 * particles going for another 0.5 seconds. When no event arrives in that time, the timer coroutine
 * stops them.
 */
using UnityEngine;

public class BgLeavesParticlesFollower : MonoBehaviour
{
    public Transform leafblowerPos;
    public ParticleSystem leaves;

    private Coroutine leavesCoroutine;
    private float time;

    private void OnEnable()
    {
        BgCollisionDetection.OnLeafblowerCollision += EnableLeafBlowerParticles;
        BGMaskEraser.OnLeafblowerCollision += EnableLeafBlowerParticles;
    }

    private void OnDisable()
    {
        BgCollisionDetection.OnLeafblowerCollision -= EnableLeafBlowerParticles;
        BGMaskEraser.OnLeafblowerCollision -= EnableLeafBlowerParticles;
    }

    private void Update()
    {
        // While the blower is inactive, the particles stay at their last position.
        if (leafblowerPos.gameObject.activeInHierarchy)
        {
            Vector3 leafblowerPosInWorld = leafblowerPos.position;
            // z is fixed at -9 instead of taking the blower's own depth.
            leafblowerPosInWorld.z = -9;
            transform.position = leafblowerPosInWorld;

        }
    }

    public void EnableLeafBlowerParticles(bool play)
    {
        if (play)
        {
            Debug.Log("Show particles");
            leaves.Play();
            // A running timer is reset to 0.5 s rather than starting a second one.
            if (leavesCoroutine == null)
                leavesCoroutine = StartCoroutine(LeavesParticlesTimer());
            else
                time = 0.5f;
        }
        else
        {
            Debug.Log("Hide particles");
            leaves.Stop();
        }
    }

    private System.Collections.IEnumerator LeavesParticlesTimer()
{
    time = 0.5f;



    while (time > 0)
    {
        Debug.Log("Remaining time: " + time);
        time -= Time.deltaTime;
        yield return null; // Wait for next frame
    }
    Debug.Log("Hide particles");
    leaves.Stop();
    // Clearing the handle lets the next event start a new timer.
    leavesCoroutine = null;
}
}
