/*
 * Plays the assigned particle system whenever its public StartParticles method is called.
 */
using UnityEngine;

public class BgButtonAnimationHelper : MonoBehaviour
{
    public ParticleSystem particleSystem;

    public void StartParticles()
    {
        particleSystem.Play();
    }
}
