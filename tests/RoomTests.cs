/*
 * Plays keys, coins, doors to the secret room and back, and portals in a live gameplay round. Each
 * test starts a round, builds a one-cell step just right of the player with the item on top, and
 * presses the host's Right button so the player hops onto it. HopRightOnto is the shared setup
 * every scenario goes through, and EnterSecretRoom and TakePortal chain it with waits on the game
 * state. W and P are re-read on each use because a secret room or a portal swaps or rebuilds the
 * world the asserts then inspect.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>J10 keys and coins, J11 the secret room, J12 portals: played in Gameplay with cells placed beside the player.</summary>
public class RoomTests : GameTest
{
	/// <summary>
	/// A property, not a cached field, so after the world is swapped it already points at the new
	/// one.
	/// </summary>
	static World W => World.Instance;
	static PlayerBlock P => Player.PlayerBlock;
	/// <summary>
	/// GameObject.Find returns null for a missing name, so an absent HUD label fails with a
	/// NullReferenceException rather than an assert.
	/// </summary>
	static string Hud(string name) => GameObject.Find(name).GetComponent<Text>().text;

	/// <summary>
	/// Returns the same block so callers keep a reference to check later whether it was removed or
	/// its visual torn down.
	/// </summary>
	static T Put<T>(T b) where T : Block { W.AddBlock(b); b.CreateVisual(); return b; }

	/// <summary>A step up to the right with <paramref name="on"/> standing on it, taken with the host's Right button.</summary>
	static T HopRightOnto<T>(Func<int, uint, T> on, float seconds = 1) where T : Block
	{
		// The step goes at the player's row in the next column and the item one row above it. For
		// example, a player at (4,10) gets a step at (5,10) and the item at (5,11).
		int x = P.x + 1; uint y = P.y;
		// Clears rows y+1 to y+3 of that column so nothing already there blocks the hop or
		// overlaps the item.
		for (uint r = y + 1; r <= y + 3; r++) W.RemoveBlock(W[x, r]);
		Put(new TraversableBlock(x, y));
		var b = Put(on(x, y + 1));
		// The default 1 second lets pickups finish. Doors and portals pass 0.2 so the caller can
		// wait on the game state itself.
		Click("Right", seconds);
		return b;
	}

	static void EnterSecretRoom()
	{
		// A key is picked up first because a door built with true stays shut without one, as
		// ADoorWithoutAKeyStaysShut shows.
		HopRightOnto((x, y) => new KeyBlock(x, y));
		HopRightOnto((x, y) => new DoorBlock(x, y, true), 0.2f);
		// Entry is finished only once the world is the special one and the state is back to
		// Gameplay.
		RunUntil(() => World.InSpecial && BGameStateManager.CurrentGameState == GameState.Gameplay, 5);
	}

	[Fact]
	public void KeysAndCoinsAreCollectedOnTouchAndCountedOnTheHud()
	{
		StartRound();
		uint keys = Player.KeyCount, coins = Player.CoinCount; // the crane's drop may pick up the level's own
		Assert.Equal(new[] { "0", coins.ToString(), keys.ToString() }, new[] { Hud("Score"), Hud("CoinText"), Hud("KeyText") });

		var key = HopRightOnto((x, y) => new KeyBlock(x, y));
		Assert.Equal(keys + 1, Player.KeyCount);
		Assert.DoesNotContain(key, W.AllBlocksSet);
		// A null TransformHandle means the collected block's visual was destroyed along with its
		// removal.
		Assert.True(key.TransformHandle == null);
		Assert.Equal((keys + 1).ToString(), Hud("KeyText"));

		var coin = HopRightOnto((x, y) => new CoinBlock(x, y));
		Assert.Equal(coins + 1, Player.CoinCount);
		Assert.DoesNotContain(coin, W.AllBlocksSet);
		Assert.True(coin.TransformHandle == null);
		Assert.Equal((coins + 1).ToString(), Hud("CoinText"));
		Assert.Equal(ScoreManager.CurrentScore.ToString(), Hud("Score"));
		Assert.True(ScoreManager.CurrentScore >= 2);
	}

	[Fact]
	public void ADoorWithAKeyLeadsToTheSecretRoomAndADoorThereLeadsBackForFree()
	{
		StartRound();
		var env = EnvironmentManager.CurrentEnvironment;
		var mainWorld = W;
		uint keys = Player.KeyCount; // the crane's drop may pick up the level's own
		EnterSecretRoom();
		// One key is picked up and one is spent on the door, so the count ends where it began.
		Assert.Equal(keys, Player.KeyCount);
		Assert.Equal(keys.ToString(), Hud("KeyText"));
		Assert.Equal(GameEnvironment.Secret, EnvironmentManager.CurrentEnvironment);
		Assert.NotSame(mainWorld, W);
		// In the secret room the player arrives on a door: the block set holds a door at the
		// player's cell while the grid cell itself holds the player.
		Assert.Contains(W.AllBlocksSet.OfType<DoorBlock>(), d => d.x == P.x && d.y == P.y);
		Assert.Same(P, W[P.x, P.y]);
		Assert.Contains((GameCenterConstants.AchFirstSecretRoom, 100.0), Social.ReportedProgress);
		uint score = ScoreManager.CurrentScore;

		// A door built with false needs no key, so the way back leaves the key count alone.
		HopRightOnto((x, y) => new DoorBlock(x, y, false), 0.2f);
		RunUntil(() => !World.InSpecial && BGameStateManager.CurrentGameState == GameState.Gameplay, 5);
		Assert.Equal(keys, Player.KeyCount);
		Assert.Equal(env, EnvironmentManager.CurrentEnvironment);
		Assert.Same(mainWorld, W);
		Assert.Same(P, W[P.x, P.y]);
		// The cell below is the step HopRightOnto built under the entry door.
		Assert.IsType<TraversableBlock>(W[P.x, P.y - 1]);
		Assert.Equal(score, ScoreManager.CurrentScore);
		Assert.True(W[P.x, P.y - 1].TransformHandle.gameObject.activeSelf);
	}

	[Fact]
	public void ADoorWithoutAKeyStaysShut()
	{
		StartRound();
		Player.KeyCount = 0; // the crane's drop may pick up the level's own
		var door = HopRightOnto((x, y) => new DoorBlock(x, y, true), 2);
		Assert.False(door.HasBeenEntered);
		Assert.False(World.InSpecial);
		Assert.Equal(GameState.Gameplay, BGameStateManager.CurrentGameState);
		Assert.Equal(0u, Player.KeyCount);
	}

	[Fact]
	public void RestartingInsideTheSecretRoomCleansUpWithoutError()
	{
		StartRound();
		EnterSecretRoom();
		Click("PauseButton");
		NoException(() =>
		{
			Click("Restart");
			RunUntil(() => BGameStateManager.CurrentGameState == GameState.Loading, 10);
			RunUntil(() => BGameStateManager.CurrentGameState == GameState.Gameplay, 20);
		});
		Assert.NotEqual(GameEnvironment.Secret, EnvironmentManager.CurrentEnvironment);
	}

	/// <summary>
	/// Indexed by the environment's integer value, so the order must follow the GameEnvironment
	/// enum.
	/// </summary>
	static readonly string[] survived = { GameCenterConstants.AchSurvivedSlimeSlopes, GameCenterConstants.AchSurvivedMountFrostbite,
		GameCenterConstants.AchSurvivedTheFaceMelter, GameCenterConstants.AchSurvivedLaserBaseX };

	/// <summary>Steps onto a portal and plays the sequence to its end; gives the environment the spinner's reel stopped on.</summary>
	static string TakePortal()
	{
		HopRightOnto((x, y) => new PortalBlock(x, y), 0.2f);
		RunUntil(() => BGameStateManager.CurrentGameState == GameState.Transition, 2);
		string stoppedOn = null;
		RunUntil(() =>
		{
			// Polled every frame; the name is recorded only once, on the first frame the green
			// arrow shows.
			var s = UnityEngine.Object.FindObjectOfType<BSpinner>();
			if (s != null && s.GreenArrow.activeSelf && stoppedOn == null)
				stoppedOn = s.Items.OrderBy(i => Mathf.Abs(s.Scroller.transform.parent.InverseTransformPoint(i.position).y)).First().name;
			return BGameStateManager.CurrentGameState == GameState.Gameplay;
		}, 20);
		// Stays null if the arrow was never seen before Gameplay resumed.
		return stoppedOn;
	}

	[Fact]
	public void APortalSpinsToANewEnvironmentAndRebuildsTheWorldHigherUp()
	{
		StartRound();
		var env = EnvironmentManager.CurrentEnvironment;
		var tier = BDifficultyManager.Instance.CurrentDifficulty;
		// The player reappears at column 0, four rows above this. For example, HighestRow 10 gives
		// highest 11 and an arrival at (0,15).
		uint highest = ScoreManager.HighestRow + 1;
		// The portal adds exactly one point.
		uint score = ScoreManager.CurrentScore + 1;

		string stoppedOn = TakePortal();
		Assert.NotEqual(env, EnvironmentManager.CurrentEnvironment);
		Assert.Equal(EnvironmentManager.CurrentEnvironment.ToString(), stoppedOn);
		Assert.Contains((survived[(int)env], 100.0), Social.ReportedProgress);
		Assert.NotSame(tier, BDifficultyManager.Instance.CurrentDifficulty);
		Assert.Equal((0, highest + 4), (P.x, P.y));
		Assert.Same(P, W[0, highest + 4]);
		Assert.NotNull(P.TransformHandle);
		Assert.Equal(score, ScoreManager.CurrentScore);
		Assert.False(GameObject.Find("Main Camera").transform.Find("Crane").gameObject.activeSelf);
		Assert.Null(UnityEngine.Object.FindObjectOfType<BSpinner>());

		HopRightOnto((x, y) => new CoinBlock(x, y));
		// One hop moves one column right and one row up.
		Assert.Equal((1, highest + 5), (P.x, P.y));
	}

	[Fact]
	public void APortalAtTheTopTierStaysThereAndTheFourthEnvironmentCompletesTheStreak()
	{
		StartRound();
		for (int i = 0; i < 3; i++) BDifficultyManager.Instance.IncreaseBaseDifficulty();
		var top = BDifficultyManager.Instance.CurrentDifficulty;
		BGameCenterManager.GrassSeen = BGameCenterManager.IceSeen = BGameCenterManager.LavaSeen = BGameCenterManager.SpaceSeen = true;
		// Builds the field name from the enum name plus "Seen" and clears it, leaving only the
		// current environment unseen. A name with no matching field makes GetField return null.
		typeof(BGameCenterManager).GetField(EnvironmentManager.CurrentEnvironment + "Seen").SetValue(null, false);
		Assert.False(File.Exists(Path.Combine(SaveDir, "gcsavedgame.dat")));

		TakePortal();
		// Already at the top tier, the portal keeps the same difficulty object.
		Assert.Same(top, BDifficultyManager.Instance.CurrentDifficulty);
		Assert.Contains((GameCenterConstants.AchSurvivedAll, 100.0), Social.ReportedProgress);
		Assert.True(File.Exists(Path.Combine(SaveDir, "gcsavedgame.dat")));
	}
}
