/*
 * Checks network reachability by starting a Unity Ping every second and judging it once by its
 * reply time. A reply of 1 to 799 ms sets isConnected; a failed, slow or unfinished ping clears
 * it. The optional pingText shows the time, in green or red. Awake sets the static instance, so
 * whichever checker awoke last is the one other code reaches.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Pings pingAddress once per second and marks isConnected from the reply time.
/// </summary>
public class BgPingChecker : MonoBehaviour
{
    public static BgPingChecker instance;

    public TextMeshProUGUI pingText;
    [ReadOnly]
    public bool isConnected;
    /// <summary>
    /// Address that is pinged; the scene keeps the default, a host or test points it elsewhere.
    /// </summary>
    public string pingAddress = "8.8.8.8";

    private List<int> _pingTime = new List<int>();

    private void Awake()
    {
        instance = this;
    }

    void Start()
    {
        StartCoroutine(PingUpdate());
    }


    IEnumerator PingUpdate()
    {
        while (true)
        {
            // A new Ping is created each round and checked only once, after the wait, so a reply
            // that arrives later is never read.
            Ping pings = new Ping(pingAddress);
            // A reply slower than this one-second wait counts as disconnected this round.
            yield return new WaitForSeconds(1f);

            if (pings.isDone)
            {
                int ms = pings.time;
                _pingTime.Add(ms);

                if (pingText)
                {
                    // When no reply arrived, time is -1 and is shown as it is.
                    pingText.text = "Ping: " + pings.time.ToString() + "ms";
                }

                // The cutoff is 800 ms: 799 passes and 800 fails. A time of exactly 0 matches
                // neither branch, so isConnected and the color keep their previous values.
                if (ms == -1 || ms >= 800)
                {
                    isConnected = false;

                    if (pingText)
                    {
                        pingText.color = Color.red;
                    }
                }
                else if (ms > 0)
                {
                    if (ms < 800)
                    {
                        isConnected = true;

                        if (pingText)
                        {
                            pingText.color = Color.green;
                        }
                    }
                }
            }
            else
            {
                isConnected = false;

                if (pingText)
                {
                    pingText.color = Color.red;
                }
            }
        }
    }

    /// <summary>
    /// The same loop with a 900 ms cutoff, except that an unfinished ping leaves isConnected and
    /// the color unchanged instead of clearing them.
    /// </summary>
    IEnumerator Ping()
    {
        while (true)
        {
            Ping pings = new Ping(pingAddress);
            yield return new WaitForSeconds(1f);

            if (pings.isDone)
            {
                int ms = pings.time;
                _pingTime.Add(ms);

                if (pingText)
                {
                    pingText.text = "Ping: " + pings.time.ToString() + "ms";
                }

                if (ms == -1 || ms >= 900)
                {
                    isConnected = false;

                    if (pingText)
                    {
                        pingText.color = Color.red;
                    }
                }
                else if (ms > 0)
                {
                    if (ms < 900)
                    {
                        isConnected = true;

                        if (pingText)
                        {
                            pingText.color = Color.green;
                        }
                    }
                }
            }
        }
    }
}
