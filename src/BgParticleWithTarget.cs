/*
 * Every frame, pulls the live particles of the attached ParticleSystem toward Target by moving
 * each one a fraction of its remaining distance.
 */
using UnityEngine;

[RequireComponent(typeof(ParticleSystem))]
public class BgParticleWithTarget : MonoBehaviour
{
    public float speed;
    public Transform Target;
    private ParticleSystem system;

    /// <summary>
    /// A static buffer shared by all instances and filled and written back within a single Update;
    /// GetParticles copies at most as many particles as its 1000-entry length.
    /// </summary>
    static ParticleSystem.Particle[] particles = new ParticleSystem.Particle[1000];

    void Update()
    {
        if (system == null)
         {
            system = GetComponent<ParticleSystem>();
        }
         
        int numParticlesAlive = system.GetParticles(particles);

        // Change only the particles that are alive
        for (int i = 0; i < numParticlesAlive; i++)
        {
            ParticleSystem.Particle particle = particles[i];
            // Particles within 0.1 units of the target are left where they are.
            if (Vector3.Distance(Target.position, particle.position) > 0.1f) 
            {
                // Each frame closes Time.deltaTime / speed of the gap, so a larger speed moves
                // particles more slowly. With speed 0.5 at 60 fps, about 3.3% of the gap closes
                // per frame.
                particle.position = Vector3.Lerp(particle.position, Target.position, Time.deltaTime / speed);
                particles[i] = particle;
            }
        }

        // Apply the particle changes to the Particle System
        system.SetParticles(particles, numParticlesAlive);
    }
}
