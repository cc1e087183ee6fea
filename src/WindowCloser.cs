/*
 * Closes a window and calls LevelDoneDialog.instance.DoubleCoins, either when the window is
 * clicked or three seconds after it was enabled. Each enable starts the timer, and a click stops
 * the pending timer first so it does not fire afterwards.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;

public class WindowCloser : MonoBehaviour,IPointerClickHandler
{
	public GameObject window;
	Coroutine closerCoroutine;

	public void OnPointerClick(PointerEventData eventData)
	{
		if(closerCoroutine != null)
		{
			StopCoroutine (closerCoroutine);
		}
		LevelDoneDialog.instance.DoubleCoins();
        window.SetActive(false);
    }

    void OnEnable()
    {
		closerCoroutine = StartCoroutine(CloseWindowTimer() );
    }

    IEnumerator CloseWindowTimer()
    {
        yield return new WaitForSeconds(3);
        LevelDoneDialog.instance.DoubleCoins();
		window.SetActive(false);
    }

}
