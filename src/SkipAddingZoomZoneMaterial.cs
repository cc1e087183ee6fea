/*
 * Only exposes three inspector-assigned events, one passing a float alpha, for other code to
 * invoke.
 */
using UnityEngine;
using UnityEngine.Events;

public class SkipAddingZoomZoneMaterial : MonoBehaviour
{
    public UnityEvent onOpen;
    public UnityEvent onClose;
    
    public UnityEvent<float> changeAlpha;
}
