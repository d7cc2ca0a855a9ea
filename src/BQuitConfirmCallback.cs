/*
 * Quit confirmation: confirming saves and exits, and dismissing closes the overlay at most once.
 */
using UnityEngine;

public class BQuitConfirmCallback : BUICallback 
{
	private bool didDismiss = false;

	public void QuitForReal()
	{
		SaveLoadManager.Save();
		Application.Quit();
	}

	public void DismissDialog()
	{
		if (!didDismiss)
		{
			didDismiss = true;
			OverlayInstantiater.TransitionOutCurrentOverlay();
		}
	}
}
