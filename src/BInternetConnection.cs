using UnityEngine;
using System;
using System.Collections;

public class BInternetConnection : MonoBehaviour
{
	/// <summary>
	/// Answers from the device's reachability; no address is contacted.
	/// </summary>
	public static IEnumerator IsInternetAvailable(Action<bool> _callback)
	{
		_callback(Application.internetReachability != NetworkReachability.NotReachable);
		yield break;
	}
}
