/*
 * Opens an overlay prefab through OverlayInstantiater. It picks the Android variant when running
 * on Android and one is assigned, and first lowers the music to 0.3 volume during gameplay,
 * tutorial or countdown.
 */
using UnityEngine;
using UnityEngine.UI;

public class BWidgetLauncher : MonoBehaviour {
	public GameObject WidgetPrefab;         // Pause, Gameover, howtoplay, settings
	public GameObject WidgetPrefabAndroid;  // Pause, Gameover, howtoplay, settings

	public void LaunchWidget() {
		// In any other game state the music volume is left unchanged.
		if(BGameStateManager.CurrentGameState == GameState.Gameplay
			|| BGameStateManager.CurrentGameState == GameState.Tutorial
			|| BGameStateManager.CurrentGameState == GameState.Countdown) {
			BAudioManager.Instance.AdjustMusicVolume(0.3f);
		}

		// Falls back to WidgetPrefab when no Android prefab is set.
		if(Application.platform == RuntimePlatform.Android && WidgetPrefabAndroid != null){
			OverlayInstantiater.TransitionInOverlay(WidgetPrefabAndroid, true);
		}
		else
		{
			OverlayInstantiater.TransitionInOverlay(WidgetPrefab, true);
		}
	}
}
