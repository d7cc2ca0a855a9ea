/*
 * Drives the pause menu, save files, achievement and leaderboard reports, scheduled notifications,
 * the gameplay sponsor and the debug menu through their scenes and buttons, then asserts on the
 * static state the game keeps between scenes. Round-based tests begin with StartRound and reach
 * another round through NextRound, which restarts from the pause menu and waits for Loading and
 * then Gameplay. SponsorAfterWait stops the camera and runs the clock so the sponsor controller's
 * wait can end. Engine.SetPaused stands for the app going to the background and back, which opens
 * the pause menu and drives notifications and reports.
 */
using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Reflection;
using Area730.Notifications;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>Pause (J20), save and load (J21), Game Center (J22), notifications (J23), sponsors (J25), debug menu (J26).</summary>
public class SystemsTests : GameTest
{
	/// <summary>
	/// Counts live pause menus; the tests expect only 0 or 1.
	/// </summary>
	static int Pauses => Object.FindObjectsOfType<BPauseCallback>().Length;
	static GameState State => BGameStateManager.CurrentGameState;

	/// <summary>The next round, as the pause menu's Restart starts it.</summary>
	static void NextRound()
	{
		Click("PauseButton", 1f);
		Click("Restart");
		// Waiting for Loading first keeps the Gameplay state of the round being left from passing
		// as the new round.
		RunUntil(() => State == GameState.Loading, 5f);
		RunUntil(() => State == GameState.Gameplay, 15f);
	}

	[Fact]
	public void J20_PauseMenuMutesResumesRestartsAndQuits()
	{
		StartRound();
		Click("PauseButton", 1f);
		Assert.Equal(1, Pauses);
		// The open menu freezes game time by setting timeScale to 0.
		Assert.Equal(0f, Time.timeScale);
		Click("MuteMusic");
		Click("MuteSfx");
		Assert.True(BAudioManager.MusicMuted && BAudioManager.SfxMuted);
		Click("Resume", 1f);
		Assert.Equal(0, Pauses);
		Assert.Equal(1f, Time.timeScale);
		NextRound();
		Assert.Equal(0, Pauses);
		Click("PauseButton", 1f);
		Click("Quit");
		RunUntil(() => SceneManager.GetActiveScene().name == "Title", 10f);
		// Quitting from the pause menu must restore timeScale and clear the paused flag, or the
		// title scene would run frozen.
		Assert.Equal(1f, Time.timeScale);
		Assert.False(BUICallback.isPaused);
	}

	[Fact]
	public void PauseButtonBackKeyAndAppPauseOpenOnePauseMenu()
	{
		StartRound();
		Click("PauseButton", 0.5f);
		Assert.Equal(1, Pauses);
		// the open pause menu covers the HUD and the tap zones
		Assert.All(new[] { "PauseButton", "DebugButton", "Left", "Right" }, name => Assert.False(Program.Click(name)));
		// Escape closes the open menu and restores time.
		Input.PressKey(KeyCode.Escape);
		Engine.Run(1f);
		Assert.Equal(0, Pauses);
		Assert.Equal(1f, Time.timeScale);
		Input.PressKey(KeyCode.Escape);
		Engine.Run(1f);
		// Whether or not the second Escape opened a menu, the app pause and resume that follow
		// must leave exactly one.
		Engine.SetPaused(true);
		Engine.SetPaused(false);
		Engine.Run(0.5f);
		Assert.Equal(1, Pauses);
		Assert.Equal(0f, Time.timeScale);
		Click("Resume", 1f);
		Assert.Equal(0, Pauses);
		// An app pause held for a second then resumed opens the menu again after it was closed.
		Engine.SetPaused(true);
		Engine.Run(1f);
		Engine.SetPaused(false);
		Engine.Run(0.5f);
		Assert.Equal(1, Pauses);
	}

	[Fact]
	public void J21_ProgressAndMuteFlagsSurviveARelaunch()
	{
		Load("Bootup");
		Player.UnlockTrail(Trail.Classic);
		Player.EquipTrailIfUnlocked(Trail.Classic);
		Player.UnlockBadge(BoostBadge.Shield);
		Player.EquipBadgeIfUnlocked(BoostBadge.Shield);
		Player.CoinCount = 345;
		ScoreManager.BestScore = 77;
		// Toggles only music, so after the relaunch SFX must still be unmuted.
		BAudioManager.Instance.ToggleMuteSound(AudioType.Music);
		Relaunch();
		Load("Bootup");
		Assert.Equal(new[] { Skin.Gumball }, Player.UnlockedSkins);
		Assert.Equal(new[] { Trail.None, Trail.Classic }, Player.UnlockedTrails);
		Assert.Equal(Trail.Classic, Player.CurrentTrail);
		Assert.Equal(BoostBadge.Shield, Player.CurrentBoostBadge.Type);
		Assert.Equal(345u, Player.CoinCount);
		Assert.Equal(77u, ScoreManager.BestScore);
		Assert.True(BAudioManager.MusicMuted);
		Assert.False(BAudioManager.SfxMuted);
	}

	[Fact]
	public void MissingOrCorruptSaveFileLoadsAndWritesTheDefaults()
	{
		// With no save file, Load must write one holding the defaults and reset coins from 9 to 0.
		string file = Path.Combine(SaveDir, "savedgame.dat");
		Player.CoinCount = 9;
		SaveLoadManager.Load();
		Assert.True(File.Exists(file));
		Assert.Equal(0u, Player.CoinCount);
		Assert.Equal(new[] { Skin.Gumball }, Player.UnlockedSkins);
		Assert.Equal(new[] { Trail.None }, Player.UnlockedTrails);
		Assert.Empty(Player.UnlockedBadges);
		Assert.True(ChunkGenerator.GenerateTutorial && GameNotifications.AllowNotifications);
		Assert.False(Player.HasSeenAgreement);
		Assert.Equal(3, BGameStateManager.RoundsSinceLastReviveOppurtunty);
		Player.CoinCount = 9;
		// The second Load reads the defaults file just written, so coins reset again.
		SaveLoadManager.Load();
		Assert.Equal(0u, Player.CoinCount);

		// A corrupt file loads as the defaults, and later saves still land.
		File.WriteAllText(file, "not a save");
		Player.CoinCount = 9;
		SaveLoadManager.Load();
		Assert.Equal(0u, Player.CoinCount);
		Player.CoinCount = 9;
		// Saving overwrites the corrupt file, so the next Load reads 9 back.
		SaveLoadManager.Save();
		Player.CoinCount = 0;
		SaveLoadManager.Load();
		Assert.Equal(9u, Player.CoinCount);
	}

	[Fact]
	public void GameCenterFlagsRoundTripAndABadHeaderResetsThem()
	{
		string file = Path.Combine(SaveDir, "gcsavedgame.dat");
		GameCenterSaveLoadManager.Load();
		Assert.True(File.Exists(file));
		BGameCenterManager.SurvivedIce = BGameCenterManager.SurvivedAll = true;
		GameCenterSaveLoadManager.Save();
		BGameCenterManager.SurvivedIce = BGameCenterManager.SurvivedAll = false;
		BGameCenterManager.SurvivedLava = true;
		GameCenterSaveLoadManager.Load();
		Assert.True(BGameCenterManager.SurvivedIce && BGameCenterManager.SurvivedAll);
		Assert.False(BGameCenterManager.SurvivedLava || BGameCenterManager.SurvivedGrass || BGameCenterManager.SurvivedSpace);
		// BinaryWriter writes the string length-prefixed, then five true flags. The header differs
		// from what Load accepts, so every flag must reset to false.
		using (var w = new BinaryWriter(File.Create(file)))
		{
			w.Write("gcsavX");
			for (int i = 0; i < 5; i++) w.Write(true);
		}
		GameCenterSaveLoadManager.Load();
		Assert.False(BGameCenterManager.SurvivedIce || BGameCenterManager.SurvivedAll);
		BGameCenterManager.SurvivedIce = true;
		// Loading the same file again resets the flag again, whatever was set in memory.
		GameCenterSaveLoadManager.Load();
		Assert.False(BGameCenterManager.SurvivedIce);
	}

	[Fact]
	public void J22_SignInAtTitleAndOnResumeReportsTheSavedProgress()
	{
		// Saved state is one skin, two trails and two badges; the title's reports are computed
		// from it.
		Player.UnlockedSkins.Add(Skin.Gumball);
		Player.UnlockTrail(Trail.None);
		Player.UnlockTrail(Trail.Classic);
		Player.UnlockBadge(BoostBadge.CoinBoost);
		Player.UnlockBadge(BoostBadge.Shield);
		SaveLoadManager.Save();
		// The lava flag is saved true but cleared in memory, so its report at the title must come
		// from the file.
		BGameCenterManager.SurvivedLava = true;
		GameCenterSaveLoadManager.Save();
		BGameCenterManager.SurvivedLava = false;
		Load("Title", 1.2f);
		// ToDictionary throws on a repeated id, so each achievement may be reported only once at
		// the title.
		var p = Social.ReportedProgress.ToDictionary(r => r.id, r => r.progress);
		Assert.Equal(100, p[GameCenterConstants.AchSurvivedTheFaceMelter]);
		Assert.False(p.ContainsKey(GameCenterConstants.AchSurvivedSlimeSlopes) || p.ContainsKey(GameCenterConstants.Ach1CharUnlocked));
		// One skin against fifteen gives 100/15, about 6.667, compared to 6 decimals.
		Assert.Equal(100.0 / 15, p[GameCenterConstants.Ach15CharsUnlocked], 6);
		Assert.Equal(100, p[GameCenterConstants.AchAllCharsUnlocked]);
		Assert.Equal(100, p[GameCenterConstants.Ach1TrailUnlocked]);
		Assert.Equal(100.0 / 15, p[GameCenterConstants.Ach15TrailsUnlocked], 6);
		Assert.Equal(100, p[GameCenterConstants.AchAllTrailsUnlocked]);
		// The asserts pin values above 100: two badges give 200 here and 200/3, about 66.667, for
		// the next two.
		Assert.Equal(200, p[GameCenterConstants.Ach1BoostUnlocked]);
		Assert.Equal(200.0 / 3, p[GameCenterConstants.Ach3BoostsUnlocked], 6);
		Assert.Equal(200.0 / 3, p[GameCenterConstants.AchAllBoostsUnlocked], 6);
		Assert.Equal(80, p[GameCenterConstants.AchEverythingUnlocked], 6);
		// After clearing, one app pause and resume must report the saved progress again.
		Social.ReportedProgress.Clear();
		Engine.SetPaused(true);
		Engine.SetPaused(false);
		Assert.Contains((GameCenterConstants.AchSurvivedTheFaceMelter, 100.0), Social.ReportedProgress);
	}

	[Fact]
	public void SurvivedAllIsReportedOnceAllFourAreSeenAndTheBestScoreGoesToTheBoard()
	{
		BGameCenterManager.GrassSeen = BGameCenterManager.IceSeen = BGameCenterManager.LavaSeen = true;
		Assert.False(BGameCenterManager.CheckEnvStreakBools());
		BGameCenterManager.SpaceSeen = true;
		// True only on the call that first finds all four seen; the next call gives false, and the
		// achievement is reported once.
		Assert.True(BGameCenterManager.CheckEnvStreakBools());
		Assert.False(BGameCenterManager.CheckEnvStreakBools());
		Assert.Single(Social.ReportedProgress, r => r.id == GameCenterConstants.AchSurvivedAll && r.progress == 100);
		ScoreManager.BestScore = 42;
		BGameCenterManager.ReportScore();
		Assert.Equal(new[] { (42L, "highscore") }, Social.ReportedScores);
	}

	[Fact]
	public void J23_AppPauseSchedulesRemindersAndResumeClearsThem()
	{
		Load("Title");
		Engine.SetPaused(true);
		// App pause schedules exactly these three ids; resume removes them all.
		Assert.Equal(new[] { 30, 40, 41 }, AndroidNotifications.Scheduled.Select(n => n.Id).OrderBy(i => i));
		Engine.SetPaused(false);
		Assert.Empty(AndroidNotifications.Scheduled);
	}

	[Fact]
	public void NotificationsForAWaitingGiftAndAChargingBadgeAndNoneWithPushOff()
	{
		GiftSpawner.FreeGiftWaitTier = 3;
		// The gift timer restarts now at tier 3, and the reset badge charges from empty, so the
		// gift and badge reminders join the three general ones.
		GiftSpawner.TimeSinceLastFreeGift = DateTime.UtcNow;
		Player.UnlockBadge(BoostBadge.Shield);
		Player.EquipBadgeIfUnlocked(BoostBadge.Shield);
		Player.CurrentBoostBadge.Reset();
		GameNotifications.CreateNotifications();
		// Delays per id in minutes; 1440 minutes is one day.
		var at = AndroidNotifications.Scheduled.ToDictionary(n => n.Id, n => n.Delay.TotalMinutes);
		Assert.Equal(new[] { 10, 11, 12, 20, 21, 22, 30, 40, 41 }, at.Keys.OrderBy(i => i));
		Assert.InRange(at[10], 29, 30);
		// Ids 10 and 12 are three days apart and ids 20 and 22 four days apart, within a tenth of
		// a minute.
		Assert.InRange(at[12] - at[10], 3 * 1440 - 0.1, 3 * 1440 + 0.1);
		Assert.InRange(at[20], 14, 15);
		Assert.InRange(at[22] - at[20], 4 * 1440 - 0.1, 4 * 1440 + 0.1);
		// Id 41 fires exactly 14 days (20160 minutes) out.
		Assert.Equal(14 * 1440, at[41]);
		GameNotifications.AllowNotifications = false;
		GameNotifications.CreateNotifications();
		Assert.Empty(AndroidNotifications.Scheduled);
	}

	/// <summary>The sponsor controller after 10.2 s of the round; the camera stops creeping (as in the secret room) so the 1-10 s wait can end.</summary>
	static BGameplaySponsorController SponsorAfterWait()
	{
		// Stops the camera creeping so the round can run 10.2 seconds without ending.
		BCameraCreepAndFollow.Go(Player.PlayerBlock);
		Engine.Run(10.2f);
		return Object.FindObjectOfType<BGameplaySponsorController>();
	}

	[Fact]
	public void J25_AGameplaySponsorImageShowsWhenACampaignRuns()
	{
		SponsorCampaigns.Active = true;
		StartRound();
		var s = SponsorAfterWait();
		Assert.True(s.SponsorContainer.activeSelf);
		Assert.Same(BSponsorshipManager.GetSponsorImage("gameplay"), s.SponsorImage.sprite);
		// Showing the image resets the countdown to 3 rounds.
		Assert.Equal(3, BSponsorshipManager.RoundsTilCanSeeGameplaySponsorship);
	}

	[Fact]
	public void GameplaySponsorCountsRoundsDownOnlyWhileACampaignRuns()
	{
		SponsorCampaigns.Active = true;
		// At 1, this round counts down to 0 without showing the image.
		BSponsorshipManager.RoundsTilCanSeeGameplaySponsorship = 1;
		StartRound();
		Assert.False(SponsorAfterWait().SponsorContainer.activeSelf);
		Assert.Equal(0, BSponsorshipManager.RoundsTilCanSeeGameplaySponsorship);
		SponsorCampaigns.Active = false;
		// Ending the campaign clears the image mapping, and the countdown then stays at 0.
		Assert.Null(BSponsorshipManager.ImageMapping);
		NextRound();
		Assert.False(SponsorAfterWait().SponsorContainer.activeSelf);
		Assert.Equal(0, BSponsorshipManager.RoundsTilCanSeeGameplaySponsorship);
	}

	[Fact]
	public void J26_DebugMenuAddsCoinsSetsTogglesAndOpensTheSecretRoom()
	{
		StartRound();
		uint coins = Player.CoinCount;
		Click("DebugButton", 0.7f);
		var debug = Object.FindObjectOfType<BDebugCallback>();
		Assert.Equal((int)EnvironmentManager.CurrentEnvironment, debug.EnvironmentDropdown.value);
		Click("AddCoins");
		Click("AddCoins");
		// Two clicks add 20000, so each adds 10000.
		Assert.Equal(coins + 20000, Player.CoinCount);
		Color background = Camera.main.backgroundColor;
		Click("RandomizeColor");
		Assert.NotEqual(background, Camera.main.backgroundColor);
		debug.AlwaysPlayAdToggle.isOn = true;
		debug.InvulnerableToggle.isOn = true;
		Assert.True(BDebugCallback.SkipAds && BDebugCallback.Invulnerable);
		// Opening the secret room from the debug menu closes that menu and leaves the pause menu
		// open until Resume.
		Click("SecretRoom", 1f);
		Assert.Equal(1, Pauses);
		Click("Resume", 1f);
		Assert.Equal(1f, Time.timeScale);
		Assert.True(World.InSpecial);
		Assert.Equal(GameEnvironment.Secret, EnvironmentManager.CurrentEnvironment);
		Assert.Null(Object.FindObjectOfType<BDebugCallback>());
	}

	[Fact]
	public void DebugDropdownsRestartInTheChosenEnvironmentAndEquipTheChosenSkin()
	{
		StartRound();
		// Falling blocks on: the one dropped at the player is past its half-way check when the menu opens.
		Restart(Object.FindObjectOfType<BIncomingBlockSpawner>(), 2);
		Engine.Run(3.65f);
		// A tween is still moving a block under the block parent when the menu opens; the restart
		// below must not throw because of it.
		Assert.Contains(Object.FindObjectsOfType<iTween>(), t => t.transform.parent == BWorldRenderer.Instance.BlockParent);
		Click("DebugButton", 0.7f);
		var skins = GameObject.Find("SkinDropdown").GetComponent<Dropdown>();
		Assert.Equal(new[] { "Gumball" }, skins.options.Select(o => o.text));
		Player.UnlockedSkins.Clear();
		// Invoking option 0 with no skins unlocked must unlock Gumball again and equip it.
		skins.onValueChanged.Invoke(0);
		Assert.Equal(new[] { Skin.Gumball }, Player.UnlockedSkins);
		Assert.Equal(Skin.Gumball, Player.CurrentSkin);
		var env = Object.FindObjectOfType<BDebugCallback>().EnvironmentDropdown;
		// The dropdown lists only the first four names of GameEnvironment.
		Assert.Equal(Enum.GetNames(typeof(GameEnvironment)).Take(4), env.options.Select(o => o.text));
		// Picks an environment other than the current one so the change can be seen.
		var other = EnvironmentManager.CurrentEnvironment == GameEnvironment.Ice ? GameEnvironment.Lava : GameEnvironment.Ice;
		// Score is raised by 3 first so the 0 after the restart proves a fresh round.
		ScoreManager.OnRowChange(3);
		NoException(() =>
		{
			// Setting the value fires the dropdown's change handler, which restarts the round in
			// that environment.
			env.value = (int)other;
			RunUntil(() => State == GameState.Loading, 5f);
			RunUntil(() => State == GameState.Gameplay, 15f);
		});
		Assert.Equal(other, EnvironmentManager.CurrentEnvironment);
		// a fresh round: the old world and score are gone
		Assert.Equal(0u, ScoreManager.CurrentScore);
		Assert.Single(World.Instance.AllBlocksSet.OfType<PlayerBlock>());
		Assert.Empty(Object.FindObjectsOfType<BDebugCallback>());
		Assert.Equal(0, Pauses);
		Assert.Equal(1f, Time.timeScale);
	}
}
