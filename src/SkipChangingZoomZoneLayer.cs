using UnityEngine;

/// <summary>
/// Must Check 'Always Show' When Sending To ZoomZoneClickObject
/// </summary>
public class SkipChangingZoomZoneLayer : MonoBehaviour
{
    /// <summary>
    /// Both callbacks are empty, so the component adds no behaviour itself.
    /// </summary>
    void Start()
    {
        
    }

    void Update()
    {
        
    }
}
