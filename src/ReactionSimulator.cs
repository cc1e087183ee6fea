/*
 * Fires reactions in an endless loop. After initialDelay it invokes each session's reaction id in
 * list order with Normal completion. It then waits a random pause between that session's minPause
 * and maxPause and wraps to the first session after the last.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ReactionSimulator : MonoBehaviour
{
	public float initialDelay = 0.1f;
	public List<ReactionSession> sessions;

	void Start ()
	{
		StartCoroutine (StartSessions ());	
	}

	IEnumerator StartSessions ()
	{
		yield return new WaitForSeconds (initialDelay);
		StartCoroutine (PlaySession (0));
	}

	IEnumerator PlaySession (int index)
	{
		// Wraps back to 0 after the last session; an empty list still fails at sessions[0].
		if (index >= sessions.Count)
			index = 0;
		
		ReactionController.instance.InvokeReaction (sessions [index].reactionId, ReactionObject.CompletionType.Normal);
		float pauseTime = Random.Range (sessions [index].minPause, sessions [index].maxPause);
		yield return new WaitForSeconds (pauseTime);
		// Each step starts a fresh coroutine rather than looping inside one.
		StartCoroutine (PlaySession (index + 1));
	}

	[System.Serializable]
	public class ReactionSession
	{
		public string reactionId;
		public float minPause;
		public float maxPause;
	}
}
