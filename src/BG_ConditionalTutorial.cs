/*
 * Carries two inspector toggles, one for star tutorials, one for upgrades.
 */
using UnityEngine;

public class BG_ConditionalTutorial : MonoBehaviour
{
    public bool doStarTutorial;
    public bool doUpgradeTutorial;

    private void OnEnable()
    {
    }

    private void OnDisable()
    {
    }
}
