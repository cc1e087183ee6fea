/*
 * Pops a window in by scaling from 0.3 to full over 0.5 s on enable. CloseWindow shrinks it to 0.3
 * over 0.2 s, waits out the tween, then deactivates it.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;

public class BG_EventWindowTween : MonoBehaviour
{
	private void OnEnable()
	{
		base.transform.localScale = new Vector3(0.3f, 0.3f, 0.3f);
		DOTween.Sequence().Append(base.transform.DOScale(1f, 0.5f));
	}

	private void OnDisable()
	{
		DOTween.Sequence().Append(base.transform.DOScale(0.3f, 0.3f));
	}

	public void CloseWindow()
	{
		StartCoroutine(CloseWindowCoroutine());
	}

	private IEnumerator CloseWindowCoroutine()
	{
		DOTween.Sequence().Append(base.transform.DOScale(0.3f, 0.2f));
		yield return new WaitForSeconds(0.2f);
		// Deactivation triggers OnDisable, which starts another tween toward the same 0.3 scale.
		base.gameObject.SetActive(value: false);
	}
}
