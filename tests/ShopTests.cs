using System;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>Results (J15), gift event (J16) and collection (J17): prize and item prices, free-gift tiers, earn ad, buy versus equip.</summary>
public class ShopTests : GameTest
{
	static string Text(string name) => Object.FindObjectsOfType<Text>().Last(t => t.name == name).text;
	static bool Clickable(string name) => Object.FindObjectsOfType<Button>().Any(b => b.name == name && b.enabled && b.IsInteractable());
	static bool Shown(string name) => GameObject.Find(name) != null;
	static string Scene => SceneManager.GetActiveScene().name;

	/// <summary>A first launch's save (Gumball, no trail, nothing else unlocked); each test sets its state and saves it before a scene loads it.</summary>
	public ShopTests() => SaveLoadManager.Load();

	static void LoadSaved(string scene, float seconds)
	{
		SaveLoadManager.Save();
		Load(scene, seconds);
	}

	/// <summary>A round past the tutorial, climbed <paramref name="rows"/> rows, ends when the camera has crept above the player: results spawn.</summary>
	static void EndRound(uint rows = 0)
	{
		ChunkGenerator.GenerateTutorial = false;
		LoadSaved("Gameplay", 0.1f);
		RunUntil(() => BGameStateManager.CurrentGameState == GameState.Gameplay, 15f);
		for (int i = 0; i < rows; i++) ScoreManager.OnRowChange(1);
		Camera.main.transform.position += Vector3.up * 5000f;
		RunUntil(() => Object.FindObjectOfType<BResultsCallback>() != null, 10f);
	}

	/// <summary>A round's end up to the results' banners; coins picked up in the round are dropped.</summary>
	static void Die(uint coins = 0)
	{
		EndRound();
		Player.CoinCount = coins;
		Engine.Run(BResultsCallback.WaitForCurtainsTime + 1f);
	}

	/// <summary>Opens the gift on screen; its Done (and Equip Now) buttons follow.</summary>
	static void OpenGift()
	{
		RunUntil(() => Clickable("OpenGift"), 2f);
		Click("OpenGift", 2.5f);
	}

	static void UnlockAll()
	{
		Player.UnlockTrail(Trail.Classic);
		foreach (BoostBadge b in Enum.GetValues(typeof(BoostBadge))) Player.UnlockBadge(b);
	}

	/// <summary>A finger drag across the collection, as the host's `drag`, then the snap.</summary>
	static void Drag(int items)
	{
		Program.Drag(items);
		Engine.Run(0.5f);
	}

	[Fact]
	public void J15_DeathShowsResults_ScoreCountsUp_NewBestSaved()
	{
		ScoreManager.BestScore = 5;
		EndRound(12);
		Assert.Equal(GameState.GameOver, BGameStateManager.CurrentGameState);
		Engine.Run(BResultsCallback.WaitForCurtainsTime + 0.1f);
		int counting = int.Parse(Text("Score").Substring(7));
		Assert.InRange(counting, 1, 11);
		Assert.Equal("BEST: 5", Text("Best"));
		Engine.Run(1.5f);
		Assert.Equal("SCORE: 12", Text("Score"));
		Assert.Equal("BEST: 12", Text("Best"));
		Assert.Contains(Social.ReportedScores, s => s.score == 12);
		ScoreManager.BestScore = 0;
		SaveLoadManager.Load();
		Assert.Equal(12u, ScoreManager.BestScore);
		Click("Home", 3f);
		Assert.Equal("Title", Scene);
	}

	[Fact]
	public void FreeGiftWaitTiers_CountdownByTier_ReadyWhenDue_TierClimbsCapsAndDropsBack()
	{
		// the top tier loaded at launch (its cap time is not saved) drops back to 1, not 0
		GiftSpawner.FreeGiftWaitTier = 6;
		GiftSpawner.ResetTimeSinceLastFreeGift();
		Assert.Equal(1, GiftSpawner.FreeGiftWaitTier);
		UnlockAll();
		GiftSpawner.FreeGiftWaitTier = 2;
		GiftSpawner.TimeSinceLastFreeGift = DateTime.UtcNow - TimeSpan.FromMinutes(2.25);
		Die();
		Assert.StartsWith("Free  Gift  in  2m", Text("Timer"));
		Assert.False(Clickable("FreeGift"));
		GiftSpawner.FreeGiftWaitTier = 5;
		Engine.Step();
		Assert.StartsWith("Free  Gift  in  2h  57m", Text("Timer"));
		GiftSpawner.TimeSinceLastFreeGift = DateTime.UtcNow - TimeSpan.FromHours(3);
		Engine.Step();
		Assert.StartsWith("Free Gift!", Text("Timer"));
		Click("FreeGift", 1.5f);
		Assert.Equal(6, GiftSpawner.FreeGiftWaitTier);
		Assert.StartsWith("Free  Gift  in  5h  59m", Text("Timer"));
		OpenGift();
		Click("Done", 2f);
		Assert.False(BResultsCallback.FreezeBackButton);
		Assert.False(Shown("GiftEventOverlayCanvas(Clone)"));
		// capped just now: the next gift keeps the top tier
		GiftSpawner.ResetTimeSinceLastFreeGift();
		Assert.Equal(6, GiftSpawner.FreeGiftWaitTier);
	}

	[Fact]
	public void WinAPrize_Costs200_TooFewShowsShortfall_CoinsSpent_PrizeFromWhatIsLeft()
	{
		Player.UnlockTrail(Trail.Classic);
		Player.UnlockBadge(BoostBadge.Shield);
		Die(199);
		Assert.Equal("1", Text("CointCountText"));
		Assert.False(Clickable("WinAPrize"));
		Player.CoinCount = 250;
		Engine.Run(0.2f);
		Click("WinAPrize", 2.5f);
		Click("PlayPrizeMachine", 1f);
		Assert.Equal(250u, Player.CoinCount);
		Click("BuyPrize", 1f);
		Assert.Equal(50u, Player.CoinCount);
		OpenGift();
		// only the two badges not yet unlocked were left to win
		Assert.Equal(2, Player.UnlockedBadges.Count);
		Assert.Equal(new[] { Trail.None, Trail.Classic }, Player.UnlockedTrails);
		Click("Done", 3f);
		Assert.False(Shown("WinAPrizeOverlayCanvas(Clone)"));
		Assert.False(Shown("WinAPrizeBanner"));
		SaveLoadManager.Load();
		Assert.Equal(50u, Player.CoinCount);
		// nothing left to win: the banner leaves the results, whatever the coins
		UnlockAll();
		Die(500);
		Assert.False(Shown("WinAPrizeBanner"));
	}

	[Fact]
	public void EarnOffer_WhenRoundsRunOut_AdPlaysAndEnds_ThenCoinsGranted_OfflineNoOffer()
	{
		UnlockAll();
		GiftSpawner.RoundsSinceLastEarnOppurtunty = 1;
		Die();
		Assert.Equal(0, GiftSpawner.RoundsSinceLastEarnOppurtunty);
		Click("EarnAd", 0.05f);
		Assert.InRange(GiftSpawner.RoundsSinceLastEarnOppurtunty, 1, GiftSpawner.RoundsTillEarnOpportunity - 1);
		Assert.True(BResultsCallback.FreezeBackButton);
		RunUntil(() => Object.FindObjectOfType<BGiftEvent>() != null, 3f);
		Assert.Contains("SHOW_ENDED", FreeWheelNativeController.Current.Sent);
		OpenGift();
		Assert.Contains(Player.CoinCount, new uint[] { 100, 200 });
		Assert.Equal(Player.CoinCount.ToString(), Text("CoinText"));
		Assert.False(Clickable("EquipNow"));
		GiftSpawner.RoundsSinceLastEarnOppurtunty = 1;
		Application.internetReachability = NetworkReachability.NotReachable;
		Die();
		Assert.False(Shown("EarnAd"));
		Assert.Equal(1, GiftSpawner.RoundsSinceLastEarnOppurtunty);
	}

	[Fact]
	public void J16_FreeGiftOpens_GrantsCoinsSaved_DoneDismisses()
	{
		Player.UnlockTrail(Trail.Classic);
		Die();
		Click("FreeGift", 0.5f);
		Assert.Equal(0u, Player.CoinCount);
		OpenGift();
		Assert.Contains(Player.CoinCount, new uint[] { 50, 100, 200 });
		Assert.Equal(Player.CoinCount.ToString(), Text("CoinText"));
		Assert.False(Clickable("EquipNow"));
		Click("Done", 2f);
		Assert.False(Shown("GiftEventOverlayCanvas(Clone)"));
		uint coins = Player.CoinCount;
		Player.CoinCount = 0;
		SaveLoadManager.Load();
		Assert.Equal(coins, Player.CoinCount);
	}

	[Fact]
	public void GiftKinds_UnlockWithoutEquipping_EquipNowEquips()
	{
		LoadSaved("Gameplay", 2f);
		Player.UnlockedSkins.Clear();
		foreach (var item in new[] { GiftSpawner.GiftItem.Trail, GiftSpawner.GiftItem.Badge, GiftSpawner.GiftItem.Skin })
		{
			BGiftEvent.SpawnGiftEvent(item);
			OpenGift();
			Assert.True(Clickable("EquipNow"));
			Click(item == GiftSpawner.GiftItem.Badge ? "EquipNow" : "Done", 2f);
		}
		Assert.Contains(Trail.Classic, Player.UnlockedTrails);
		Assert.Equal(Trail.None, Player.CurrentTrail);
		Assert.Contains(Skin.Gumball, Player.UnlockedSkins);
		Assert.Same(Player.UnlockedBadges.Single(), Player.CurrentBoostBadge);
		Assert.Equal(0u, Player.CoinCount);
	}

	[Fact]
	public void J17_Collection_BrowseBoosts_BuyWithCoins_BoostInfo_TooFewCoinsRefused_Home()
	{
		Player.CoinCount = 200;
		LoadSaved("Collection", 3f);
		Assert.Equal("Gumball", Text("Name"));
		Assert.False(Shown("PurchaseButton") || Shown("EquipButton"));
		Click("SwitchToBoosts", 0.5f);
		Assert.Equal("Elevator Boost", Text("Name"));
		Assert.Equal("150", Text("PurchaseButton"));
		Click("PurchaseButton", 0.5f);
		Assert.Equal(50u, Player.CoinCount);
		Assert.Equal(BoostBadge.ElevatorBoost, Player.CurrentBoostBadge.Type);
		Assert.Equal("3", Text("UsesText"));
		Drag(1);
		Assert.Equal("Coin Boost", Text("Name"));
		Assert.Equal("150", Text("PurchaseButton"));
		Assert.False(Clickable("PurchaseButton"));
		Drag(1);
		Assert.Equal("Shield", Text("Name"));
		Click("HomeButton", 3f);
		Assert.Equal("Title", Scene);
		Player.CoinCount = 0;
		SaveLoadManager.Load();
		Assert.Equal(50u, Player.CoinCount);
		Assert.Single(Player.UnlockedBadges);
	}

	[Fact]
	public void BuyVersusEquip_OwnedEquipsFree_SponsorSaleJumpsToFreeBadge_PlayStarts()
	{
		Player.CoinCount = 250;
		LoadSaved("Collection", 3f);
		Click("SwitchToTrails", 0.5f);
		Assert.Equal("No Trail", Text("Name"));
		Drag(1);
		// a trail not owned is bought, which equips it
		Assert.Equal("Classic", Text("Name"));
		Assert.False(Shown("EquipButton"));
		Assert.Equal("150", Text("PurchaseButton"));
		Click("PurchaseButton", 0.5f);
		Assert.Equal(Trail.Classic, Player.CurrentTrail);
		Assert.Equal(100u, Player.CoinCount);
		// one owned is equipped for nothing
		Drag(-1);
		Assert.False(Shown("PurchaseButton"));
		Click("EquipButton", 0.5f);
		Assert.Equal(Trail.None, Player.CurrentTrail);
		Drag(1);
		Click("EquipButton", 0.5f);
		Assert.Equal(100u, Player.CoinCount);
		Relaunch();
		SaveLoadManager.Load();
		Assert.Equal(Trail.Classic, Player.CurrentTrail);
		// a sponsor campaign: its sale jump lands on the sponsored badge, which is free; the others keep their price
		SponsorCampaigns.Active = true;
		BCollectionsCallback.SkipToSaleBoostBadge = true;
		Player.CoinCount = 0;
		LoadSaved("Collection", 3f);
		Assert.True(Shown("SponsorImage"));
		Assert.Equal("Coin Boost", Text("Name"));
		Assert.Equal("FREE!", Text("PurchaseButton"));
		Click("PurchaseButton", 0.5f);
		Assert.Equal(BoostBadge.CoinBoost, Player.CurrentBoostBadge.Type);
		Assert.Equal(0u, Player.CoinCount);
		Drag(-1);
		Assert.Equal("150", Text("PurchaseButton"));
		Assert.False(Clickable("PurchaseButton"));
		Click("PlayButton", 3f);
		Assert.Equal("Gameplay", Scene);
	}
}
