/*
 * Each time the object is enabled, counts down effectDuration seconds, then stops the particle
 * system with its children and disables any CFX_Demo_Translate on it.
 */
using UnityEngine;

[RequireComponent(typeof(ParticleSystem))]
public class CFX_AutoStopLoopedEffect : MonoBehaviour
{
	public float effectDuration = 2.5f;

	float d;

	void OnEnable()
	{
		d = effectDuration;
	}

	void Update()
	{
		if (d > 0)
		{
			d -= Time.deltaTime;
			if (d <= 0)
			{
				GetComponent<ParticleSystem>().Stop(true);
				CFX_Demo_Translate demoTranslate = gameObject.GetComponent<CFX_Demo_Translate>();
				if (demoTranslate != null)
					demoTranslate.enabled = false;
			}
		}
	}
}
