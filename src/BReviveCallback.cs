/*
 * Revive offer overlay. Accepting hides the scene, freezes the back button, mutes audio and
 * disables buttons before requesting an ad. OnAdWatched undoes that and transitions the overlay
 * out. It re-enables buttons once the transition time has passed and plays the revive effects
 * before gameplay resumes. Declining closes the curtains and ends the run. The two flags keep
 * accepting and rewarding to once each.
 */
using UnityEngine;
using System.Collections;
using System;
using YieldInstructionSpace;

public class BReviveCallback : BUICallback 
{
	public GameObject revivePfx;
	public AudioClip reviveSfx;
	public AudioClip[] AnnouncerReviveVOClips;

	private bool clickedYesButton = false;
	private bool justGaveReward = false;

	public void LaunchAd()
	{
		if (!clickedYesButton)
		{
			if (!Player.HasSeenFirstReviveOpp)
				Player.HasSeenFirstReviveOpp = true;

			AdHelper.DisableRendering();
			BPauseHelper.FreezeBackButton = true;
			clickedYesButton = true;
			BGameStateManager.ResetRoundsSinceLastReviveOpportunity();
			
			BAudioManager.Instance.ForceMuteForAds(true);
			DisableAllButtons();

			FreeWheelController.instance.RequestPrerollAd();
		}
	}

	public void OnAdWatched()
	{
		if (!justGaveReward)
		{
			AdHelper.EnableRendering();
			BPauseHelper.FreezeBackButton = false;
			justGaveReward = true;
			
			BAudioManager.Instance.ForceMuteForAds(false);
			
			OverlayInstantiater.TransitionOutCurrentOverlay();
			// Buttons come back only after the overlay's full transition time.
			StartCoroutine(waitAndPerform(EnableAllButtons, OverlayInstantiater.TransitionOutTime));

			StartCoroutine(waitForEffects());
		}
	}

	public void DismissDialog()
	{
		StartCoroutine(closeCurtainsAndDismissDialog());
	}

	private IEnumerator closeCurtainsAndDismissDialog()
	{
		BLoadingScreen loading = GameObject.FindObjectOfType<BLoadingScreen>();
		yield return StartCoroutine(loading.CloseCurtains());

		OverlayInstantiater.TransitionOutCurrentOverlay(true);
		// Declining sets the game-over state, and the object lives two more seconds.
		BGameStateManager.CurrentGameState = GameState.GameOver;

		Destroy(gameObject, 2);
	}

	/// <summary>
	/// Spawns the revive particles 70 units above the player, parented so they follow. Gameplay
	/// resumes 0.1 s later, a random announcer line plays 0.4 s after that, and the overlay is
	/// destroyed 2 s on.
	/// </summary>
	private IEnumerator waitForEffects()
	{
		yield return new WaitForSeconds(.7f);
		GameObject pfx = Instantiate(revivePfx, new Vector3(Player.PlayerBlock.TransformHandle.position.x, Player.PlayerBlock.TransformHandle.position.y + 70, Player.PlayerBlock.TransformHandle.position.z), Quaternion.identity) as GameObject;
		pfx.transform.parent = Player.PlayerBlock.TransformHandle;
		BAudioManager.Instance.CreateAndPlayAudio(reviveSfx, false, 1, AudioType.Sfx, 0);
		yield return new WaitForSeconds(.1f);
		BGameStateManager.CurrentGameState = GameState.Gameplay;
		yield return new WaitForSeconds(.4f);
		BAudioManager.Instance.CreateAndPlayAudio(AnnouncerReviveVOClips[UnityEngine.Random.Range(0, AnnouncerReviveVOClips.Length)], false, 1, AudioType.Sfx, 0);
		Destroy(gameObject, 2);
	}

	private IEnumerator waitForFakeAdTime()
	{
		yield return new WaitForSeconds(1);
		FreeWheelController.instance.OnFreeWheelMessage("SHOW_ENDED");
	}

	private IEnumerator waitAndPerform(Action _action, float _time)
	{
		yield return BCoroutine.WaitForRealSecondsImpl(_time);
		_action();
	}
}
