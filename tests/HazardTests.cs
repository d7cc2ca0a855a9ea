using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>J13 hazards, shield, invulnerability, falling off screen; J14 death: revive offer after an ad, or results.</summary>
public class HazardTests : GameTest
{
	readonly List<Type> hazardHits = new List<Type>();
	int fallingHits;

	public HazardTests()
	{
		BHazard.HandleHazardHitPlayer += hazard => hazardHits.Add(hazard.GetComponent<BHazard>().GetType());
		BIncomingBlockSpawner.HandleIncomingBlockHitPlayer += () => fallingHits++;
	}

	static GameState State => BGameStateManager.CurrentGameState;
	static int Rounds => BGameStateManager.RoundsSinceLastReviveOppurtunty;

	static bool Overlay(string name) => UnityEngine.Object.FindObjectsOfType<Canvas>().Any(c => c.name == name + "(Clone)");

	static bool Results => State == GameState.GameOver && Overlay("ResultsOverlayCanvas");

	/// <summary>Title (it loads the save), then a Gameplay round past the crane and countdown, tutorial done.</summary>
	static PlayerBlock Round(bool title = true)
	{
		if (title) Load("Title", 1);
		StartRound();
		return Player.PlayerBlock;
	}

	/// <summary>From the results, the Replay button starts the next round.</summary>
	static PlayerBlock Replay()
	{
		Engine.Run(2);
		Click("Replay");
		RunUntil(() => State == GameState.Gameplay, 15);
		return Player.PlayerBlock;
	}

	/// <summary>A hazard block put into the world in place of the block under the player, with its visual.</summary>
	static T Under<T>(PlayerBlock p, Func<int, uint, T> make) where T : Block
	{
		T block = make(p.x, p.y - 1);
		World.Instance.AddBlock(block);
		block.CreateVisual().transform.parent = BWorldRenderer.Instance.BlockParent;
		return block;
	}

	static void Spike(PlayerBlock p) => Under(p, (x, y) => new SpikeBlock(x, y));

	static T Spawner<T>() where T : BHazardSpawner => UnityEngine.Object.FindObjectOfType<T>();

	[Fact]
	public void SpikesUnderThePlayerKillAndTheRoundEndsInResultsThenReplayBuildsTheNextEnvironment()
	{
		var p = Round();
		Spike(p);
		RunUntil(() => State == GameState.Purgatory, 5);
		Assert.Equal(typeof(BSpikesHazard), Assert.Single(hazardHits));
		RunUntil(() => Results, 6);
		Assert.False(Overlay("ReviveOverlayCanvas"));
		Assert.Equal(2, Rounds);

		var next = EnvironmentManager.CurrentEnvironment == GameEnvironment.Ice ? GameEnvironment.Lava : GameEnvironment.Ice;
		EnvironmentManager.ForceNextEnvironment = next;
		Replay();
		Assert.Equal(next, EnvironmentManager.CurrentEnvironment);
		Assert.Same(Resources.Load<GameObject>("Prefabs/Environments/" + next + "/Crate_01"), PrefabCache.CurrentCache.Crate1);
		var particles = typeof(BParticlesTiler).GetField("particlesPrefab", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
		Assert.Same(Resources.Load<GameObject>("Prefabs/Effects/Environments/" + next + "/AmbientParticles"),
			particles.GetValue(UnityEngine.Object.FindObjectOfType<BParticlesTiler>()));
	}

	[Fact]
	public void TurretsFallingBlocksAndSlimeTrainsKill()
	{
		var p = Round();
		Under(p, (x, y) => new TurretBlock(x, y));
		RunUntil(() => State == GameState.Purgatory, 5);
		Assert.Equal(typeof(BTurretHazard), Assert.Single(hazardHits));
		RunUntil(() => Results, 6);

		p = Replay();
		Restart(Spawner<BIncomingBlockSpawner>(), 2);
		// A stop while a block is on its way to the player's cell frees the cell for the next drop.
		Engine.Run(0.5f);
		Restart(Spawner<BIncomingBlockSpawner>(), 0);
		RunUntil(() => State == GameState.Purgatory, 5);
		Assert.Equal(1, fallingHits);
		Assert.Same(p, World.Instance[p.x, p.y]);
		RunUntil(() => Results, 6);

		p = Replay();
		Restart(Spawner<BProjectileSpawner>(), 1);
		Engine.Run(0.2f);
		var train = Assert.Single(UnityEngine.Object.FindObjectsOfType<BProjectileTrainGenerator>());
		Assert.Equal(Block.BlockSpaceToWorldSpace(0, p.y + 10).y, train.transform.position.y);
		// Ten rows below it the player is out of range: the train's balls stay in.
		Engine.Run(0.5f);
		Assert.Empty(train.GetComponentsInChildren<BProjectileHazard>());
		World.Instance.MoveBlockTo(p, p.x, p.y + 10);
		RunUntil(() => State == GameState.Purgatory, 8);
		Assert.Equal(typeof(BProjectileHazard), hazardHits[1]);
	}

	[Fact]
	public void ShieldAndInvulnerabilityTakeHitsWithoutDeath()
	{
		Load("Title", 1);
		Player.UnlockBadge(BoostBadge.Shield);
		Player.EquipBadgeIfUnlocked(BoostBadge.Shield);
		Player.CurrentBoostBadge.ForceReady();
		var p = Round(false);
		Assert.True(p.ShieldActive);
		Restart(Spawner<BIncomingBlockSpawner>(), 2);
		float start = Time.time;
		Engine.Run(0.2f);
		Spike(p);
		// The spike (2 to 3 s) breaks the shield and makes the player invulnerable for 3 s; the block dropped on
		// the player lands at 3.8 s.
		RunUntil(() => p.IsInvulnerable, 3.5f);
		Assert.False(p.ShieldActive);
		Assert.True(Player.LostShieldThisRound);
		Engine.Run(4.4f - (Time.time - start));
		Assert.Equal(GameState.Gameplay, State);
		Assert.True(p.IsInvulnerable);
		Assert.Empty(hazardHits);
		Assert.Equal(0, fallingHits);
		Assert.Same(p, World.Instance[p.x, p.y]);
		// Invulnerability wears off after 3 s; then the player can die again.
		RunUntil(() => !p.IsInvulnerable, 3);
		RunUntil(() => State == GameState.Purgatory, 10);
	}

	[Fact]
	public void FallingOffScreenOrOfflineGoesStraightToResults()
	{
		Load("Title", 1);
		BGameStateManager.RoundsSinceLastReviveOppurtunty = 1;
		var p = Round(false);
		uint row = p.y;
		RunUntil(() => State == GameState.Purgatory, 10);
		Assert.Empty(hazardHits);
		Assert.Equal(row, p.y);
		Assert.Equal(0, Rounds);
		RunUntil(() => Results, 6);
		Assert.False(Overlay("ReviveOverlayCanvas"));

		// The counter allows an offer, but without internet a hazard death goes to the results too.
		Application.internetReachability = NetworkReachability.NotReachable;
		Spike(Replay());
		RunUntil(() => State == GameState.Purgatory, 5);
		RunUntil(() => Results, 6);
		Assert.False(Overlay("ReviveOverlayCanvas"));
	}

	[Fact]
	public void ReviveOfferComesOnceTheRoundsCounterRunsOutThenTheAdRevives()
	{
		var p = Round();
		Assert.Equal(3, Rounds);
		for (int left = 2; left > 0; left--)
		{
			Spike(p);
			RunUntil(() => Results, 10);
			Assert.False(Overlay("ReviveOverlayCanvas"));
			Assert.Equal(left, Rounds);
			p = Replay();
		}
		Spike(p);
		RunUntil(() => Overlay("ReviveOverlayCanvas"), 6);
		Assert.Equal(GameState.Purgatory, State);
		Assert.Equal(0, Rounds);
		var look = p.PlayerGameObject.GetComponent<MeshRenderer>();
		var hidden = UnityEngine.Object.FindObjectsOfType<Renderer>().First(r => r != look);
		hidden.enabled = false;
		Click("Revive", 0);
		// While the ad plays the game is not drawn; what was hidden before it stays hidden after it.
		Assert.False(look.enabled);
		RunUntil(() => p.IsInvulnerable, 5);
		Assert.True(look.enabled);
		Assert.False(hidden.enabled);
		Assert.Equal(GameState.Gameplay, State);
		Assert.Contains("SHOW_ENDED", FreeWheelNativeController.Current.Sent);
		Assert.True(Player.HasSeenFirstReviveOpp);
		Assert.InRange(Rounds, 1, 2);
		int rounds = Rounds;
		// One offer a round: the next death goes to the results and leaves the counter alone.
		RunUntil(() => Results, 15);
		Assert.Equal(rounds, Rounds);
	}

	[Fact]
	public void AfterAFirstReviveABestScoreGetsTheOfferNoThanksOrAFailedAd()
	{
		Load("Title", 1);
		Player.HasSeenFirstReviveOpp = true;
		Spike(Round(false));
		// The counter (3, then 2) does not allow it, but the score (0) is not below the best (0).
		RunUntil(() => Overlay("ReviveOverlayCanvas"), 6);
		Assert.Equal(2, Rounds);
		Click("NoThanks");
		RunUntil(() => Results, 6);
		Assert.Equal(2, Rounds);

		Spike(Replay());
		RunUntil(() => Overlay("ReviveOverlayCanvas"), 6);
		// The ad SDK's answers get lost and it reports the request failed: the revive still comes.
		FreeWheelNativeController.Current.ObjectName = null;
		Click("Revive", 0);
		FreeWheelController.instance.OnFreeWheelMessage(FreeWheel.kRequestFailed);
		RunUntil(() => Player.PlayerBlock.IsInvulnerable, 2);
		Assert.Equal(GameState.Gameplay, State);
	}
}
