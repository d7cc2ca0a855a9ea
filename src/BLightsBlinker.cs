/*
 * Blinks a set of light objects, either as a chase over on/off pairs (PrizeMachine) or by toggling
 * all of them at an interval. With PersistOnDisable the loop runs on BCoroutine.Instance, so it
 * keeps going while this object is disabled and is stopped only in OnDestroy. Otherwise it runs on
 * this component, starting on each enable and stopping on disable. Waits use
 * BCoroutine.WaitForRealSecondsImpl.
 */
using UnityEngine;
using System.Collections;

public class BLightsBlinker : MonoBehaviour 
{
	public bool PrizeMachine;
	public GameObject[] LightsToBlink;
    public bool PersistOnDisable;
    private Coroutine persistRoutine;

	#region UnityMessages
	IEnumerator Start () 
	{
		yield return null;
	   
        if (PersistOnDisable)
        {
		    // The persistent loop and its waits are both started on BCoroutine.Instance, so the
		    // stored handle belongs to that host.
		    persistRoutine = BCoroutine.Instance.StartCoroutine(
		    PrizeMachine ? 
		    blinkLightsInARow(BCoroutine.Instance, LightsToBlink) :
		    blinkLightsAtInterval(BCoroutine.Instance, LightsToBlink)
		     );
        }
    }

    void OnDestroy()
    {
        if (persistRoutine != null && BCoroutine.Instance != null)
        {
            BCoroutine.Instance.StopCoroutine(persistRoutine);
        }
    }

    void OnDisable()
    {
        if (!PersistOnDisable)
        {
            // Each disable stops the loop and each enable starts a new one, so no more than one
            // loop runs at a time.
            StopAllCoroutines();
        }
    }

    void OnEnable()
    {

        if (!PersistOnDisable)
        {
            StartCoroutine(
                    PrizeMachine ? 
                    blinkLightsInARow(this, LightsToBlink) :
                    blinkLightsAtInterval(this, LightsToBlink)
                );
        }
    }
	#endregion

	#region CustomFunctions
	/// <summary>
	/// Lights come in pairs at even and odd indices. For the active pair i, the even object is
	/// hidden and the odd one shown, while every other pair shows its even object and hides its odd
	/// one. The active pair advances every 0.25 s, so 6 objects make 3 pairs and a 0.75 s cycle.
	/// The array length must be even, or i + 1 runs past the end.
	/// </summary>
	static IEnumerator blinkLightsInARow(MonoBehaviour _instance, GameObject[] _lightsToBlink)
	{
		while (true)
		{
			for (int i = 0; i < _lightsToBlink.Length; i += 2)
			{
				_lightsToBlink[i].SetActive(false);
				_lightsToBlink[i + 1].SetActive(true);
				for (int j = 0; j < _lightsToBlink.Length; j += 2)
				{
					if (i != j)
					{
						_lightsToBlink[j].SetActive(true);
						_lightsToBlink[j + 1].SetActive(false);
					}
				}
				yield return _instance.StartCoroutine(BCoroutine.WaitForRealSecondsImpl(0.25f));
			}
		}
	}

	/// <summary>
	/// Every 0.5 s each object's own active state is flipped, so objects that start in opposite
	/// states alternate.
	/// </summary>
	static IEnumerator blinkLightsAtInterval(MonoBehaviour _instance, GameObject[] LightsToBlink)
	{
		while (true)
		{
			foreach (GameObject go in LightsToBlink)
			{
				go.SetActive(!go.activeSelf);
			}
			yield return _instance.StartCoroutine(BCoroutine.WaitForRealSecondsImpl(0.5f));
		}
	}

	#endregion

}
