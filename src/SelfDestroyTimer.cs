/*
 * Returns its object to GameObjectPool a set number of seconds after each enable.
 */
using UnityEngine;
using System.Collections;

public class SelfDestroyTimer : MonoBehaviour {

	/// <summary>
	/// Seconds from enable to return; 2.5 by default.
	/// </summary>
	public float time = 2.5f;

	void OnEnable()
	{
		System.Func<IEnumerator> routine = SelfDestroy;
		// Stopping and starting by the same name restarts the countdown on every enable.
		// StopCoroutine with a string only stops routines that were started with that string.
		StopCoroutine (routine.Method.Name);
		StartCoroutine (routine.Method.Name);
	}

	IEnumerator SelfDestroy()
	{
		yield return new WaitForSeconds (time);
		GameObjectPool.Destroy (gameObject);
	}
}
