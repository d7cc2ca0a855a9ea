using UnityEngine;
using System.Collections;

public class BUIInputCallbackManager : MonoBehaviour
{
	/// <summary>
	/// Behind the closed curtains: spawns the results screen, lets it read the round's score in
	/// its Start, clears the gameplay world, then opens the curtains.
	/// </summary>
	public void InitGameOverContainer()
	{
		StartCoroutine(showResults());
	}

	private IEnumerator showResults()
	{
		BResultsCallback.SpawnResultsScreen();
		yield return null;
		yield return StartCoroutine(BGameStateManager.CleanUpGameplayWorld());
		BLoadingScreen loading = GameObject.FindObjectOfType<BLoadingScreen>();
		yield return StartCoroutine(loading.OpenCurtains());
	}
}
