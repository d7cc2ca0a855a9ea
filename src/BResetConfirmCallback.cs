/*
 * Reset confirmation. Confirming writes defaults to both the local and Game Center saves. It then
 * closes the curtains, clears the overlay stack and goes to the title.
 */
using UnityEngine;
using System.Collections;

public class BResetConfirmCallback : BUICallback 
{
	public void ResetDataForReal()
	{
		SaveLoadManager.SaveDefaultValues();
		GameCenterSaveLoadManager.SaveDefaultValues();
		StartCoroutine(closerCurtainsAndGotoTitle());
	}

	private IEnumerator closerCurtainsAndGotoTitle()
	{
		BAudioManager.Instance.StopMusic(1f);
		BLoadingScreen loading = GameObject.FindObjectOfType<BLoadingScreen>();
		yield return StartCoroutine(loading.CloseCurtains());
		
		OverlayInstantiater.ClearStack();
		BGameStateManager.GoToTitle(true);
	}

	public void DismissDialog()
	{
		OverlayInstantiater.TransitionOutCurrentOverlay();
	}
}
