/*
 * Base class for UI callbacks. Awake loads three button clips into static fields, shared by all
 * subclasses, and the play methods send them to the audio manager as sound effects. Static helpers
 * disable every Button found in the scene while recording each one's enabled state, and restore
 * those states later.
 */
using UnityEngine;
using UnityEngine.UI;

public class BUICallback : MonoBehaviour {

	/// <summary>
	/// Subclasses that override Awake must call base.Awake, as BTitleCallback does, or the clips
	/// stay null unless another instance loaded them.
	/// </summary>
	protected virtual void Awake() {
		if (buttonFwd == null) {
	    	buttonFwd = Resources.Load<AudioClip>("Audio/button_forward");
		}

		if(buttonBkwd == null) {
			buttonBkwd = Resources.Load<AudioClip>("Audio/button_backward");
		}

		if(buttonShort == null) {
			buttonShort = Resources.Load<AudioClip>("Audio/button_short");
		}
	}

	public void PlayButtonFwdSound() {
		BAudioManager.Instance.CreateAndPlayAudio(buttonFwd, false, 1f, AudioType.Sfx);
	}

	public void PlayButtonBkwdSound() {
		BAudioManager.Instance.CreateAndPlayAudio(buttonBkwd, false, 1f, AudioType.Sfx);
	}

	public void PlayButtonShortSound() {
		BAudioManager.Instance.CreateAndPlayAudio(buttonShort, false, 1f, AudioType.Sfx);
	}

	public void OpenPauseMenu (BWidgetLauncher _widgetLauncher)
	{
		// isPaused is static and is not cleared here, so further requests are ignored until other
		// code resets it.
		if (!isPaused) {
			isPaused = true;
			_widgetLauncher.LaunchWidget();
		}
	}

	static AudioClip buttonFwd;
	static AudioClip buttonBkwd;
	static AudioClip buttonShort;

	public static bool isPaused;

	static Button[] allButtons;
	static bool[] states;
	
	/// <summary>
	/// A second call restores the first snapshot before taking a new one. Otherwise buttons
	/// disabled by the first call would be recorded as disabled.
	/// </summary>
	public static void DisableAllButtons() {
		if (allButtons != null) {
			EnableAllButtons();
		}

		// FindObjectsOfType returns only active objects, so buttons on inactive objects are left
		// untouched.
		allButtons = FindObjectsOfType<Button>();
		states = new bool[allButtons.Length];
		for (int i = 0; i < allButtons.Length; ++i) {
			states[i] = allButtons[i].enabled;
			allButtons[i].enabled = false;
		}
	}

	public static void EnableAllButtons() {
		// Does nothing when no snapshot exists; clearing both arrays makes a repeated call a
		// no-op.
		if (allButtons != null) {
			for (int i = 0; i < states.Length; ++i) {
				allButtons[i].enabled = states[i];
			}
			allButtons = null;
			states = null;
		}
	}
}
