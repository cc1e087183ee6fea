/*
 * Scales a particle system's start size with the main camera's orthographic size, relative to a
 * reference size of 6.21, each time the object is enabled.
 */
using UnityEngine;

public class BG_ParticleSizeFix : MonoBehaviour
{
    private float cameraOrthographicSize;

    private Camera mainCam;

    private ParticleSystem particleSystem;

    private void Awake()
    {
        if ((bool)(Object)CameraMoveController.instance)
        {
            mainCam = CameraMoveController.instance.mainCam;
            cameraOrthographicSize = 6.21f;
        }

        if ((bool)(Object)GetComponent<ParticleSystem>())
        {
            particleSystem = GetComponent<ParticleSystem>();
        }
    }

    private void OnEnable()
    {
        UpdateParticleSize();
    }

    public void UpdateParticleSize()
    {
        // Example: an orthographic size of 6.21 gives num 100 and start sizes from 1.5 to 2.5;
        // doubling the camera size doubles both bounds.
        float num = 100f * mainCam.orthographicSize / cameraOrthographicSize;
        float min = num * 1.5f / 100f;
        float max = num * 2.5f / 100f;
        ParticleSystem.MainModule main = particleSystem.main;
        main.startSize = new ParticleSystem.MinMaxCurve(min, max);
    }
}
