/*
 * Component whose OnEnable runs each time its object becomes active.
 */
using UnityEngine;

public class BG_OnEnableTutorialTrigger : MonoBehaviour
{
    private void OnEnable()
    {
    }
}
