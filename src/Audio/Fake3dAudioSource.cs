/*
 * Scales an AudioSource's volume each frame by the main camera's 2D distance to this object,
 * giving a linear falloff without Unity's 3D audio. Start captures the camera once; if there is no
 * main camera at that moment, the volume is never touched.
 */
using UnityEngine;

namespace Audio
{
    [RequireComponent(typeof(AudioSource))]
    public class Fake3dAudioSource : MonoBehaviour
    {
        public float mainVolume = 1f;
        public float closestDistance = 10.0f;
        public float maxDistance = 30.0f;
        
        private AudioSource source;
        private Camera camera;
        
        private bool enable3d;

        private void Start()
        {
            source = GetComponent<AudioSource>();
            if (Camera.main != null)
            {
                camera = Camera.main;
                enable3d = true;
            }
        }

        private void Update()
        {
            if (enable3d)
            {
                var distance = Vector2.Distance(camera.transform.position, transform.position);
                var viewFactor = camera.orthographicSize + 4f;
                // Distance is multiplied by orthographicSize + 4, so zooming out raises res and
                // lowers the volume for the same spacing.
                var res = distance * viewFactor;
                if (res < closestDistance)
                {
                    source.volume = mainVolume * 1f;
                }
                else
                {
                    if (res > maxDistance)
                    {
                        source.volume = 0.0f;
                    }
                    else
                    {
                        // a and b define a line that gives 1 at closestDistance and 0 at
                        // maxDistance; with 10 and 30, res 20 gives a = -0.05, b = 1.5, volume 0.5
                        // × mainVolume.
                        var a = -1f / (maxDistance - closestDistance);
                        var b = 1 - a * closestDistance;

                        var logicValue = a * res + b;
                        source.volume = mainVolume * logicValue;
                    }
                }
            }
        }
    }
}
