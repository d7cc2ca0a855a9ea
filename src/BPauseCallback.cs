/*
 * Drives the pause overlay. Creating it stores the current time scale and sets time to 0.
 * Destroying it puts that scale back and resumes iTween. Start waits until the child iTween
 * component is gone before it saves and pauses all tweens. The static instance lets the Escape
 * handler resume without holding a reference. Restart and quit both close the curtains, clean up
 * the gameplay world, dismiss the overlay and spend one use of the boost badge before running the
 * scene change.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;

public class BPauseCallback : BUICallback 
{
	private static BPauseCallback instance;
	private float oldTimeScale;
	public Image MusicImage;
	public Image SfxImage;

	
	protected override void Awake()
	{
		base.Awake();
		// Stored before zeroing so that OnDestroy restores whatever scale was active, not simply
		// 1.
		oldTimeScale = Time.timeScale;
		Time.timeScale = 0;
		instance = this;
	}

	private IEnumerator Start()
	{
		// A muted channel shows at half alpha. The last argument makes the fade ignore timeScale,
		// which is 0 here.
		SfxImage.CrossFadeAlpha(BAudioManager.SfxMuted ? 0.5f : 1f, 0.01f, true);
		MusicImage.CrossFadeAlpha(BAudioManager.MusicMuted ? 0.5f : 1f, 0.01f, true);

		GameObject rig = GetComponentInChildren<iTween>().gameObject;
		// Polls each frame until the iTween component removes itself from the rig.
		while (rig.GetComponent<iTween>() != null)
			yield return null;

		SaveLoadManager.Save();
		iTween.Pause();
	}

	private void OnDestroy()
	{
		iTween.Resume();
		Time.timeScale = oldTimeScale;
		instance = null;
	}

	public void ToggleMuteSfx()
	{
		BAudioManager.Instance.ToggleMuteSound(AudioType.Sfx);
		SfxImage.CrossFadeAlpha(BAudioManager.SfxMuted ? 0.5f : 1f, 0.01f, true);
	}

	public void ToggleMuteMusic()
	{
		BAudioManager.Instance.ToggleMuteSound(AudioType.Music);
		MusicImage.CrossFadeAlpha(BAudioManager.MusicMuted ? 0.5f : 1f, 0.01f, true);
	}

	public void ResumeGame()
	{
		OverlayInstantiater.TransitionOutCurrentOverlay();
		BAudioManager.Instance.AdjustMusicVolume(1f);
		isPaused = false;
	}

	public void RestartGame()
	{
		StartCoroutine(curtainInAndPerform(BGameStateManager.RestartGame));
		isPaused = false;
	}

	public void QuitGame()
	{
		StartCoroutine(curtainInAndPerform(() => BGameStateManager.GoToTitle()));
		isPaused = false;
	}

	private IEnumerator curtainInAndPerform(Action _action)
	{
		BAudioManager.Instance.StopMusic(1f);
		BAudioManager.Instance.StopIntroMusic(1f);
		BLoadingScreen loading = GameObject.FindObjectOfType<BLoadingScreen>();
		yield return StartCoroutine(loading.CloseCurtains());

		yield return StartCoroutine(BGameStateManager.CleanUpGameplayWorld());
		OverlayInstantiater.TransitionOutCurrentOverlay(true);

		BGameCenterManager.ResetEnvStreakBools();

		if (Player.CurrentBoostBadge != null)
			Player.CurrentBoostBadge.DecrementUses();

		_action();
	}

	/// <summary>
	/// Expects a pause overlay to exist, since instance is null otherwise.
	/// </summary>
	public static void UnPauseFromEscapeKey()
	{
		instance.ResumeGame();
	}
}
