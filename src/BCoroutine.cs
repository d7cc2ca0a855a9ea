using UnityEngine;
using System;
using System.Collections;

/// <summary>
/// Persistent coroutine host, created on first use and kept across scene loads.
/// </summary>
public class BCoroutine : MonoBehaviour
{
	private static BCoroutine instance;

	public static BCoroutine Instance
	{
		get
		{
			if (instance == null)
			{
				GameObject go = new GameObject("BCoroutine");
				DontDestroyOnLoad(go);
				instance = go.AddComponent<BCoroutine>();
			}
			return instance;
		}
	}

	/// <summary>
	/// Runs _action after _delay seconds of scaled time.
	/// </summary>
	public static void WaitAndPerform(Action _action, float _delay = 0)
	{
		Instance.StartCoroutine(waitAndPerform(_action, _delay));
	}

	private static IEnumerator waitAndPerform(Action _action, float _delay)
	{
		yield return new WaitForSeconds(_delay);
		_action();
	}

	/// <summary>
	/// Waits _time seconds of unscaled time, so it also ends while the game is paused.
	/// </summary>
	public static IEnumerator WaitForRealSecondsImpl(float _time)
	{
		for (float t = 0; t < _time; t += Time.unscaledDeltaTime)
		{
			yield return null;
		}
	}
}
