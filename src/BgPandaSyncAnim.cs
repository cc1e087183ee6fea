/*
 * On enable, finds the object carrying referenceObjectTag and starts this object's animator at
 * that object's current normalized time, keeping both animations in step.
 */
using UnityEngine;

public class BgPandaSyncAnim : MonoBehaviour
{
	public string referenceObjectTag;

	private GameObject referenceObj;

	private void OnEnable()
	{
		referenceObj = GameObject.FindGameObjectWithTag(referenceObjectTag);
		if ((bool)referenceObj.GetComponent<Animator>() && (bool)base.gameObject.GetComponent<Animator>())
		{
			base.gameObject.GetComponent<Animator>().Play(0, -1, referenceObj.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).normalizedTime);
		}
	}
}
