// Stand-in for Coffee.UIExtensions.UIParticle (the UI Particle package), written for this project.
// Visual only: Play() does nothing.
using UnityEngine;

namespace Coffee.UIExtensions
{
    public class UIParticle : MonoBehaviour
    {
        public void Play()
        {
        }
    }
}
