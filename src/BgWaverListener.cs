/*
 * Starts or stops the BGWaver on this object when BgMainHubDialog raises OnWaverToggle with a
 * matching id, and listens only while enabled.
 */
using UnityEngine;

public class BgWaverListener : MonoBehaviour
{
    public int _id;
    bool isPlaying;

    void OnEnable()
    {
        BgMainHubDialog.OnWaverToggle += WaverToggle;
    }

    void OnDisable()
    {
        BgMainHubDialog.OnWaverToggle -= WaverToggle;
    }

    public void WaverToggle(int id, bool toggle)
    {
        if (_id == id)
        {
            if (toggle)
            {
                // isPlaying keeps repeated toggles from restarting the waver; stopping also resets
                // the scale to 1.
                if (!isPlaying)
                {
                    GetComponent<BGWaver>().Play();
                    isPlaying = true;
                }
            }
            else
            {
                GetComponent<BGWaver>().Stop();
                Vector3 _orignalScale = new Vector3(1f, 1f, 1f);
                gameObject.transform.localScale = _orignalScale;
                isPlaying = false;
            }
        }
    }
}
