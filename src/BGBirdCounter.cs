using UnityEngine;

public class BGBirdCounter : MonoBehaviour
{
    private float time;
    // Update is called once per frame
    void Update()
    {
        if (time <= 5)
        {
            time += Time.deltaTime;
        }
        else
        {
            time = 0;
        }
    }
}
