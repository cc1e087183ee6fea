/*
 * Plays the show or hide dim animation on its own Animator, reached through a static instance.
 */
using UnityEngine;

public class DialogsDimController : MonoBehaviour
{
	public static DialogsDimController instance;

	private void Awake()
	{
		instance = this;
	}

	public void ShowDim()
	{
		GetComponent<Animator>().SetTrigger("ShowDim");
	}

	public void HideDim()
	{
		GetComponent<Animator>().SetTrigger("HideDim");
	}
}
