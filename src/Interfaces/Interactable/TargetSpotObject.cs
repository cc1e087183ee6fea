/*
 * Marker type that TargetShootingObject looks for to recognise a target.
 */
using Interfaces.Interactable;
using Spine.Unity;
using UnityEngine;

namespace Interfaces.Interactable
{
    public class TargetSpotObject : InteractableObject
    {
        
    }
}
