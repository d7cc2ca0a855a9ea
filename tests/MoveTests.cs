using System;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// J8 moves, breaks, score, camera, culling, pruning; J9 elevator rides; J18 boost badges.
/// Cells next to the player are built through World's own methods, as generation is random.
/// </summary>
public class MoveTests : GameTest
{
	static World W => World.Instance;
	static PlayerBlock P => Player.PlayerBlock;

	/// <summary>
	/// Gameplay from the host's builder with a save past the tutorial, until the countdown ends; then the
	/// sky above the start is emptied, so neither generated blocks nor the helper drops (which need a
	/// block within reach) get in the way of the cells a test builds.
	/// </summary>
	static void StartGame()
	{
		StartRound();
		for (int x = P.x - 4; x <= P.x + 6; x++)
			for (uint y = P.y; y <= P.y + 26; y++)
				if (W[x, y] != P) W.RemoveBlock(W[x, y]);
	}

	static T Put<T>(T b) where T : Block
	{
		W.AddBlock(b);
		b.CreateVisual();
		return b;
	}

	[Fact]
	public void TapsBreakAndClimbWithScoreCameraAndCulling()
	{
		StartGame();
		int x = P.x + 1; uint y = P.y;
		Put(new BreakableBlock(x, y));
		var top = Put(new TraversableBlock(x, y + 1));
		float camX = Camera.main.transform.position.x;

		Click("Right");
		Click("Right");
		Engine.Run(1.5f);

		Assert.Same(top, W[x, y]);
		Assert.Equal((x, y + 1), (P.x, P.y));
		Assert.Same(P, W[x, y + 1]);
		Assert.Equal(1u, ScoreManager.CurrentScore);
		Assert.True(Camera.main.transform.position.x > camX + 100);
		// the sweep before a move shows blocks within 5 columns and 24 rows and hides the rest (a row and column of slack)
		foreach (Block b in W.Blocks.Values.SelectMany(c => c.Values).Where(b => b != P))
		{
			int dx = Math.Abs(b.x - P.x), dy = Math.Abs((int)P.y - (int)b.y);
			bool shown = b.TransformHandle && b.TransformHandle.gameObject.activeSelf;
			if (dx < 5 && dy < 24) Assert.True(shown);
			if (dx > 6 || dy > 25) Assert.False(shown);
		}
	}

	[Fact]
	public void InputQueueKeepsOneWaitingAndANewDirectionClearsIt()
	{
		StartGame();
		int x = P.x; uint y = P.y;
		for (int i = 1; i <= 4; i++) Put(new TraversableBlock(x + i, y + (uint)i - 1));

		// three quick taps: one runs, one waits, the third is dropped
		Click("Right");
		Click("Right");
		Click("Right");
		Engine.Run(1.5f);
		Assert.Equal((x + 2, y + 2), (P.x, P.y));

		// a tap the other way drops the waiting one
		Click("Right");
		Click("Right");
		Click("Left");
		Engine.Run(1.5f);
		Assert.Equal((x + 2, y + 2), (P.x, P.y));
		Assert.Equal(3u, ScoreManager.CurrentScore);

		// and interrupts a break still winding up
		var crystal = Put(new BreakableBlock(x + 3, y + 2, 2));
		Click("Right");
		Click("Left");
		Engine.Run(1.5f);
		Assert.Same(crystal, W[x + 3, y + 2]);
		Assert.False(crystal.IsBroken);
		Assert.Equal((x + 1, y + 1), (P.x, P.y));
	}

	[Fact]
	public void CrystalsTakeHitsBlocksAboveFallAndCratesGiveCoins()
	{
		StartGame();
		int x = P.x + 1; uint y = P.y;
		var crystal = Put(new BreakableBlock(x, y, 3));
		var b1 = Put(new BreakableBlock(x, y + 1));
		var t1 = Put(new TraversableBlock(x, y + 2));
		var coin = Put(new CoinBlock(x, y + 3));
		var t2 = Put(new TraversableBlock(x, y + 4));
		for (int hit = 1; hit <= 2; hit++)
		{
			Click("Right", 0.7f);
			Assert.Same(crystal, W[x, y]);
			Assert.False(crystal.IsBroken);
		}
		Click("Right", 0.7f);
		Assert.True(crystal.IsBroken);
		// the stack drops one row up to the first top, with the pickup resting on it; the rest stays
		Assert.Equal(new Block[] { b1, t1, coin, null, t2 }, Enumerable.Range(0, 5).Select(i => W[x, y + (uint)i]));
		Assert.Equal(y + 2, coin.y);

		uint coins = Player.CoinCount;
		Put(new CrateBlock(x - 2, y));
		Click("Left", 2f);
		Assert.Null(W[x - 2, y]);
		Assert.InRange(Player.CoinCount - coins, 1u, 4u);
		Assert.Equal((x - 1, y), (P.x, P.y));
	}

	[Fact]
	public void ElevatorCarriesThePlayerUpAndTapsDuringTheRideAreDropped()
	{
		StartGame();
		int x = P.x + 1; uint y = P.y;
		Put(new ElevatorBlock(x, y));
		Put(new TraversableBlock(x, y + 8));
		Put(new TraversableBlock(x + 1, y + 9));
		Put(new TraversableBlock(x + 2, y + 10));

		Click("Right", 0.7f);
		Assert.True(Player.InElevator);
		Click("Left");
		RunUntil(() => !Player.InElevator, 3f);

		Assert.Equal((x, y + 9), (P.x, P.y));
		Assert.Same(P, W[x, y + 9]);
		Assert.Equal(9u, ScoreManager.CurrentScore);
		// a tap at once after the ride moves the player, and the next tap moves again
		Click("Right", 1f);
		Click("Right", 1f);
		Assert.Equal((x + 2, y + 11), (P.x, P.y));
		Assert.Equal(P.TransformHandle.position, PlayerBlock.PlayerToWorldSpace(x + 2, y + 11));
	}

	[Fact]
	public void ElevatorSearchRowsThenPruningBelowThePlayer()
	{
		StartGame();
		int x = P.x + 1; uint y = P.y, r = y + 1;
		Put(new ElevatorBlock(x, y));
		// rows 5 to 10 above the rider: only a plain top or a floating ledge is a landing
		Put(new BreakableBlock(x, r + 5));
		Put(new ElevatorBlock(x, r + 6));
		Put(new FloatingBlock(x, r + 8));
		Put(new TraversableBlock(x, r + 10));
		var door = Put(new DoorBlock(x, r + 9, true));
		Click("Right", 4f);
		// landing in a door's cell (no key: it stays shut) still puts the player there
		Assert.Equal((x, r + 9), (P.x, P.y));
		Assert.Same(P, W[x, r + 9]);
		Assert.False(door.HasBeenEntered);

		// nothing in those rows: a top is made 11 rows up, the block above it goes
		uint s = r + 10;
		Put(new ElevatorBlock(x + 1, r + 9));
		Put(new BreakableBlock(x + 1, s + 12));
		Click("Right", 4f);
		Assert.Equal((x + 1, s + 12), (P.x, P.y));
		Assert.IsType<TraversableBlock>(W[x + 1, s + 11]);
		Assert.Equal(P.y - y, ScoreManager.CurrentScore);

		Engine.Run(3.5f);
		Assert.Equal(GameState.Gameplay, BGameStateManager.CurrentGameState);
		Assert.DoesNotContain(W.AllBlocksSet, b => Math.Abs(b.x - P.x) <= 3 && b.y < P.y - 10 && W[b.x, b.y] == b);
		Assert.NotNull(W[x + 1, s + 11]);
	}

	[Fact]
	public void ShieldBadgeGuardsTheRoundAndARoundUsesACharge()
	{
		Player.UnlockBadge(BoostBadge.Shield);
		Player.EquipBadgeIfUnlocked(BoostBadge.Shield);
		StartGame();
		Assert.True(P.ShieldActive);
		Assert.NotNull(P.TransformHandle.FindChild("shield"));

		// standing still, the creeping camera leaves the player behind: game over
		for (int f = 0; f < 1800 && BGameStateManager.CurrentGameState != GameState.GameOver; f++) Engine.Step();
		Assert.Equal(GameState.GameOver, BGameStateManager.CurrentGameState);
		Assert.Equal(2, Player.CurrentBoostBadge.RemainingUses);
		Assert.True(Player.CurrentBoostBadge.IsFullyCharged);
	}

	[Fact]
	public void BadgeChargesAfterThreeUsesAndWorksOnlyWhenCharged()
	{
		Player.UnlockBadge(BoostBadge.CoinBoost);
		Player.UnlockBadge(BoostBadge.ElevatorBoost);
		Player.UnlockBadge(BoostBadge.Shield);
		Player.EquipBadgeIfUnlocked(BoostBadge.CoinBoost);
		var badge = Player.CurrentBoostBadge;
		Assert.True(badge.IsFullyCharged);
		Assert.Equal(0.27f, GeneratorValues.CoinChance, 3);
		badge.DecrementUses();
		badge.DecrementUses();
		Assert.Equal(1, badge.RemainingUses);
		Assert.True(badge.IsFullyCharged);
		badge.DecrementUses();
		Assert.False(badge.IsFullyCharged);
		Assert.Equal(3, badge.RemainingUses);
		Assert.InRange(badge.TimeLeftTilCharged.TotalMinutes, 14.9, 15);
		Assert.Equal(0.12f, GeneratorValues.CoinChance, 3);
		badge.DecrementUses();
		Assert.Equal(3, badge.RemainingUses);

		GeneratorValues.ElevatorSpawnChance = 0.1f;
		Player.EquipBadgeIfUnlocked(BoostBadge.ElevatorBoost);
		Assert.Equal(0.15f, GeneratorValues.ElevatorChance, 3);
		Assert.Equal(0.12f, GeneratorValues.CoinChance, 3);

		Player.EquipBadgeIfUnlocked(BoostBadge.Shield);
		Player.InitPlayer(0, 1);
		Assert.True(P.ShieldActive);
		Assert.Equal(0.1f, GeneratorValues.ElevatorChance, 3);
		Player.LostShieldThisRound = true;
		Player.InitPlayer(0, 1);
		Assert.False(P.ShieldActive);
		Player.LostShieldThisRound = false;
		Player.CurrentBoostBadge.Reset();
		Player.InitPlayer(0, 1);
		Assert.False(P.ShieldActive);
	}
}
