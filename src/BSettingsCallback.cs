/*
 * Drives the settings overlay. Start shows the sound-effect and music icons at half alpha when
 * muted and sets the notification label. The mute toggles flip a setting in the audio manager and
 * then refresh the matching icon. The notification toggle saves only after refreshing the label,
 * because updateLabelForPush can force notifications off and clear them.
 */
using UnityEngine;
using UnityEngine.UI;

public class BSettingsCallback : BUICallback {
    public Image MusicImage;
    public Image SfxImage;
    public Text NotificationButtonText;
    public BWidgetLauncher iOSPushNotesOffLauncher;

    /// <summary>
    /// True until the first updateLabelForPush call (made from Start), so the settings-prompt
    /// widget is not opened while the overlay first appears.
    /// </summary>
    bool justLaunched = true;

    const string onText = "NOTIFICATIONS: ON";
    const string offText = "NOTIFICATIONS: OFF";

    void Start() {
        // A 0.01 s fade with ignoreTimeScale set to true is close to instant, and it still runs
        // when time is scaled to zero, for example while paused.
        SfxImage.CrossFadeAlpha(BAudioManager.SfxMuted ? 0.5f : 1f, 0.01f, true);
        MusicImage.CrossFadeAlpha(BAudioManager.MusicMuted ? 0.5f : 1f, 0.01f, true);
    	updateLabelForPush();
    }

    public void CloseWidget() {
        OverlayInstantiater.TransitionOutCurrentOverlay(false);
    }

    public void ToggleMuteSfx() {
        BAudioManager.Instance.ToggleMuteSound(AudioType.Sfx);
        SfxImage.CrossFadeAlpha(BAudioManager.SfxMuted ? 0.5f : 1f, 0.01f, true);
    }

    public void ToggleMuteMusic() {
        BAudioManager.Instance.ToggleMuteSound(AudioType.Music);
        MusicImage.CrossFadeAlpha(BAudioManager.MusicMuted ? 0.5f : 1f, 0.01f, true);
    }

    public void OnToggleAllowPush() {
        // XOR with true inverts the stored flag.
        GameNotifications.AllowNotifications ^= true;
        updateLabelForPush();
        SaveLoadManager.Save();
    }

    void updateLabelForPush() {
    	bool systemAllowsPush = true;
    	// When notifications are off, the flag is written back as false and ClearNotifications is
    	// called before the label reads OFF.
    	if (!GameNotifications.AllowNotifications || !systemAllowsPush) {
    		GameNotifications.AllowNotifications = false;
	    	GameNotifications.ClearNotifications();
	    	NotificationButtonText.text = offText;
    	} else {
    		NotificationButtonText.text = onText;
    	}

    	// show ios settings option to enable notifications
    	if (!systemAllowsPush && !justLaunched) {
    		iOSPushNotesOffLauncher.LaunchWidget();
    	}
        justLaunched = false;
    }
}
