/*
 * Lists profile names when enabled: the template element shows the first name, and each further
 * name gets a clone under contentGO.
 */
using TMPro;
using UnityEngine;

public class BgProfilesWindow : MonoBehaviour
{
    public BG_ProfilesController controller;
    public BgProfileElement element;
    public GameObject contentGO;
    
    private void OnEnable()
    {
        var profiles = controller.profileNames;

        for (int i = 0; i < profiles.Count; i++)
        {
            // Writes the first name on every pass; an empty list leaves the template's text as it
            // was.
            element.profileName.SetText(profiles[0]);

            if (i > 0)
            {
                var go = Instantiate(element.gameObject, contentGO.transform);
                var bg = go.GetComponent<BgProfileElement>();
                bg.profileName.SetText(profiles[i]);
            }
        }
    }
}
