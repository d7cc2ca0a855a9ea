/*
 * Walks the menu flows by loading scenes, clicking named buttons and pressing keys, then checking
 * the active scene, the game state, overlays found by name, recorded ad messages, analytics events
 * and the save's contents. Several tests write a save with HasSeenAgreement set and then clear the
 * flag in memory, so only what the scene loads from disk decides the first-run branch. Overlays
 * are looked up as name + "(Clone)", the name Unity gives an instantiated prefab.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>Boot, story, title, options/settings and credits (J1-J5), with the first-run branch, overlay stacking and mute.</summary>
public class MenuTests : GameTest
{
	static string Scene => SceneManager.GetActiveScene().name;
	/// <summary>
	/// GameObject.Find only finds active objects, so a closed or hidden overlay reads as null.
	/// </summary>
	static GameObject Overlay(string name) => GameObject.Find(name + "(Clone)");

	/// <summary>A save that has seen the agreement, then the Title scene through its intro.</summary>
	static void TitleSeen()
	{
		// The flag is true only in the save file, so the Title scene must load the save to skip
		// the agreement.
		Player.HasSeenAgreement = true;
		SaveLoadManager.Save();
		Player.HasSeenAgreement = false;
		Load("Title", 3f);
	}

	static void RunUntilScene(string scene, float maxSeconds)
	{
		// Polls in 0.1 s steps, so the wait can overshoot by up to 0.1 s before the scene name is
		// compared.
		for (float t = 0; Scene != scene && t < maxSeconds; t += 0.1f) Engine.Run(0.1f);
		Assert.Equal(scene, Scene);
	}

	[Fact]
	public void J1_BootSkipsSplashesAndFirstRunGoesToStory()
	{
		Load("Bootup");
		// 2.8 s reaches the first splash; three skips of 0.7 s each pass the splashes. A first run
		// with no agreement starts no ad and still writes the save file.
		Engine.Run(2.8f);
		for (int i = 0; i < 3; i++)
		{
			Click("SkipButton", 0.7f);
		}
		RunUntilScene("Story", 1f);
		Assert.Equal(GameState.Story, BGameStateManager.CurrentGameState);
		Assert.DoesNotContain("SHOW_STARTED", FreeWheelNativeController.Current.Sent);
		Assert.True(System.IO.File.Exists(System.IO.Path.Combine(SaveDir, "savedgame.dat")));
	}

	[Fact]
	public void BootFirstRunBranch_SeenAgreementPlaysLoadingAdThenStory()
	{
		Player.HasSeenAgreement = true;
		SaveLoadManager.Save();
		Player.HasSeenAgreement = false;
		Load("Bootup");
		// After 10 s the agreement flag has been read back from disk, but the boot scene is still
		// waiting on the ad.
		Engine.Run(10f);
		Assert.True(Player.HasSeenAgreement);
		Assert.Equal("Bootup", Scene);
		// the ad ends well before the flow's 5 s backup timer, and its end leads to Story
		RunUntilScene("Story", 1.5f);
		Assert.Contains("SHOW_ENDED", FreeWheelNativeController.Current.Sent);
		Assert.Equal(GameState.Story, BGameStateManager.CurrentGameState);
	}

	[Fact]
	public void J2_StoryTapSkipsToTitle()
	{
		// Set by hand, since the Story scene is loaded directly rather than reached from Bootup.
		BGameStateManager.CurrentGameState = GameState.Story;
		Load("Story", 1f);
		Click("SkipToNextScene", 1f);
		Assert.Equal("Title", Scene);
		Assert.Equal(GameState.Title, BGameStateManager.CurrentGameState);
		Assert.Contains("title_screen", AnalyticsRecorder.Events);
	}

	[Fact]
	public void J3_TitleAgreementLegalPagesMoreGamesQuitAndPlay()
	{
		Load("Title", 3f);
		// A fresh save opens the agreement overlay on Title.
		Assert.NotNull(Overlay("AgreementOverlayCanvas"));
		Click("PrivacyPolicy", 0.5f);
		var web = GameObject.Find("WebView").GetComponent<UniWebView>();
		Assert.EndsWith("privacypolicy.html#textBox_priv_a", web.url);
		Assert.StartsWith("file://", web.url);
		Click("DismissWebView", 0.5f);
		Click("Accept", 1f);
		// Clearing the flag and then loading proves that Accept saved it.
		Player.HasSeenAgreement = false;
		SaveLoadManager.Load();
		Assert.True(Player.HasSeenAgreement);

		// Offline, MoreGames raises an error overlay that DismissError closes; online, no overlay
		// appears and the event is recorded.
		Application.internetReachability = NetworkReachability.NotReachable;
		Click("MoreGames", 1f);
		Click("DismissError", 1f);
		Assert.Null(Overlay("InternetErrorOverlayCanvas"));
		Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
		Click("MoreGames", 1f);
		Assert.Null(Overlay("InternetErrorOverlayCanvas"));
		Assert.Contains("more_games", AnalyticsRecorder.Events);

		// Escape opens the quit confirm; cancelling leaves no overlay in view, so the Play tap
		// goes through and quit is never called.
		Input.PressKey(KeyCode.Escape);
		Engine.Run(1f);
		Click("CancelQuit", 1f);
		Assert.False(OverlayInstantiater.HasObjectInView);
		Click("PlayButton", 3f);
		Assert.Equal("Gameplay", Scene);
		Assert.True(ChunkGenerator.GenerateTutorial);
		Assert.False(Application.QuitCalled);
	}

	[Fact]
	public void J4_OptionsAndSettings()
	{
		TitleSeen();
		Click("OptionsButton", 1f);
		Click("Achievements");
		Click("Leaderboards");
		Click("Rate");
		// Achievements and Leaderboards each show one social UI; Rate opens the store page.
		Assert.Equal(2, Social.ShownUI.Count);
		Assert.Contains("play.google.com", Application.LastOpenedURL);
		Click("Settings", 1f);
		var label = Overlay("SettingsOverlayCanvas").GetComponentInChildren<Text>();
		Assert.Equal("NOTIFICATIONS: ON", label.text);
		Click("TogglePush");
		Assert.Equal("NOTIFICATIONS: OFF", label.text);
		// Set true and then loaded, so the OFF state must come from the save.
		GameNotifications.AllowNotifications = true;
		SaveLoadManager.Load();
		Assert.False(GameNotifications.AllowNotifications);

		// 300 coins are saved first so the reset can be seen to zero them.
		Player.SetCoinCountFromLoad(300);
		SaveLoadManager.Save();
		Click("ResetData", 1f);
		Click("ConfirmReset", 0);
		// Behind the curtains the whole stack is closed, the settings under the confirm included.
		RunUntil(() => Overlay("ResetConfirmOverlayCanvas") == null, 2);
		Assert.Null(Overlay("SettingsOverlayCanvas"));
		// Waits out the curtains and the reload of Title.
		Engine.Run(1.4f);
		Assert.Equal("Title", Scene);
		Assert.Equal(0u, Player.CoinCount);
		Assert.False(Player.HasSeenAgreement);
		Assert.False(OverlayInstantiater.HasObjectInView);
	}

	[Fact]
	public void OverlaysStackAndClose()
	{
		TitleSeen();
		Click("OptionsButton", 1f);
		var options = Overlay("OptionsOverlayCanvas");
		var optionsRig = options.transform.GetChild(0);
		// The options rig slides 1152 to the right while settings is open over it, and back to 0
		// when settings closes.
		Assert.Equal(0f, optionsRig.localPosition.x, 1);
		Click("Settings", 1f);
		Assert.Equal(1152f, optionsRig.localPosition.x, 1);
		Assert.NotNull(Overlay("SettingsOverlayCanvas"));
		Click("CloseSettings", 1f);
		Assert.Null(Overlay("SettingsOverlayCanvas"));
		Assert.Equal(0f, optionsRig.localPosition.x, 1);
		Assert.True(OverlayInstantiater.HasObjectInView);
		// The first Escape closes options and its background; the second opens the quit confirm.
		Input.PressKey(KeyCode.Escape);
		Engine.Run(1f);
		Assert.Null(Overlay("OptionsOverlayCanvas"));
		Assert.Null(Overlay("ReusableBackground"));
		Assert.False(OverlayInstantiater.HasObjectInView);
		Input.PressKey(KeyCode.Escape);
		Engine.Run(1f);
		Assert.NotNull(Overlay("QuitConfirmOverlayCanvas"));
		Click("ConfirmQuit");
		Assert.True(Application.QuitCalled);
	}

	[Fact]
	public void MuteAppliesToExistingSourcesAndIsSaved()
	{
		TitleSeen();
		var music = Object.FindObjectsOfType<AudioSource>().Single(s => s.GetComponent<BAudioType>().Type == AudioType.Music);
		Click("OptionsButton", 1f);
		Click("Settings", 0.1f);
		// Taken after settings opens, so the first SFX source found is checked against the music
		// mute.
		var whoosh = Object.FindObjectsOfType<AudioSource>().First(s => s.GetComponent<BAudioType>().Type == AudioType.Sfx);
		Click("MuteMusic", 0f);
		Assert.True(music.mute);
		Assert.False(whoosh.mute);
		Click("MuteSfx", 0f);
		Assert.True(whoosh.mute);
		// Cleared and then loaded, so both mutes must come from the save.
		BAudioManager.MusicMuted = BAudioManager.SfxMuted = false;
		SaveLoadManager.Load();
		Assert.True(BAudioManager.MusicMuted && BAudioManager.SfxMuted);
		// A source created after muting is muted by BCheckIfMuted within one frame.
		var placed = new GameObject("Placed");
		placed.AddComponent<BAudioType>().Type = AudioType.Sfx;
		var source = placed.AddComponent<AudioSource>();
		placed.AddComponent<BCheckIfMuted>();
		Engine.Step();
		Assert.True(source.mute);
		// MuteMusic toggles, so a second tap unmutes the existing music source.
		Click("MuteMusic", 0f);
		Assert.False(music.mute);
	}

	[Fact]
	public void J5_CreditsScrollThenBackToTitle()
	{
		TitleSeen();
		Click("OptionsButton", 1f);
		Click("Credits", 0.1f);
		RunUntilScene("Credits", 3f);
		// 12 s of scrolling; the first line has moved above the canvas origin, and the second
		// stays below it.
		Engine.Run(12f);
		var lines = GameObject.Find("CreditsCanvas").GetComponentsInChildren<Text>();
		Assert.True(lines.Length >= 3);
		Assert.Equal(new[] { "CREDITS", "Game Design", "The Team" }, lines.Take(3).Select(t => t.text));
		Assert.True(lines[0].transform.localPosition.y > 0f);
		Assert.True(lines[1].transform.localPosition.y < lines[0].transform.localPosition.y);
		Click("GoToTitle", 0.1f);
		RunUntilScene("Title", 3f);
	}
}
