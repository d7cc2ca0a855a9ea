/*
 * Tests level generation and its grid helpers by loading the Gameplay scene through the base
 * class, stepping frames, and then reading World.Instance's block map and BDifficultyManager's
 * current tier. The generation test checks structural rules after load: the starting block shape,
 * how chunks fork, how walkable tops are cleaned up, where portals go and where pickups sit. Other
 * tests drive the state machine through Loading, Countdown and Gameplay, or play the tutorial by
 * clicks. The rest call DesignedSetGenerator, PathVector and LineSegment directly without a scene.
 * Each test begins with the base class's relaunch, so flags such as GenerateTutorial must be set
 * before Load.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>Level generation, gameplay loading, the tutorial, the valley set and the grid helpers (J6, J7, J19, J28, J29).</summary>
public class GenerationTests : GameTest
{
	/// <summary>
	/// Row of the widest pyramid row; its centre cell (0, BaseY) is the walkable start, and the
	/// player spawns one row above it.
	/// </summary>
	const uint BaseY = ChunkGenerator.OriginYOffset;

	/// <summary>
	/// An empty cell (null) is never walkable, so callers may pass w[x, y] for any cell without
	/// checking it exists.
	/// </summary>
	static bool Walkable(Block b)
	{
		return b != null && (b.isBase<TraversableBlock>() || b is FloatingBlock);
	}

	[Fact]
	public void J6_WorldHoldsPyramidForkedChunksPortalsAtColumnTopsAndPickups_ByTheDifficulty()
	{
		// Turned off before loading so this round is generated without the tutorial; the 2 s of
		// frames let loading finish before the world is read.
		ChunkGenerator.GenerateTutorial = false;
		Load("Gameplay", 2f);
		var w = World.Instance;
		// The base tier's generation bounds, used by the chunk checks below.
		var gen = BDifficultyManager.Instance.CurrentDifficulty.Generation;

		// Row y spans columns -y..y, so row 0 is one block and row BaseY is 2*BaseY+1 wide; every
		// cell is breakable except the centre of row BaseY.
		for (uint y = 0; y <= BaseY; y++)
			for (int x = -(int)y; x <= y; x++)
				Assert.True(y == BaseY && x == 0 ? w[x, y].isBase<TraversableBlock>() : w[x, y].isBase<BreakableBlock>(), "pyramid " + x + "," + y);
		Assert.Equal(new[] { 0, (int)BaseY + 1 }, new[] { Player.PlayerBlock.x, (int)Player.PlayerBlock.y });
		// The row above the pyramid is filled across the pyramid's width, leaving column 0 for the
		// player.
		for (int x = -(int)BaseY; x <= BaseY; x++)
			Assert.True(x == 0 || w[x, BaseY + 1] is BreakableBlock, "side fill " + x);
		// The side fill keeps to the pyramid's width; blocks beyond it belong to chunks.
		Assert.All(w.AllBlocksSet.Where(b => b.y > BaseY && b.ChunkHandle == null && b.isBase<BreakableBlock>()), b => Assert.InRange(b.x, -(int)BaseY, (int)BaseY));

		// Every chunk forks off its parent's end, one column out and one row up, with the tier's rows and slope.
		var chunks = w.AllBlocksSet.Select(b => b.ChunkHandle).Where(c => c != null).Distinct().ToList();
		// Longest chain of parents seen, compared with the tier's fork count at the end.
		int deepest = 0;
		foreach (var c in chunks)
		{
			var p = c.Parent;
			// A chunk's parent has both forks set, and the chunk is one of them.
			Assert.True(p.NextLeft != null && p.NextRight != null && (c == p.NextLeft || c == p.NextRight));
			// -1 for the left fork and +1 for the right; e.g. a parent ending at (3, 10) has its
			// left child start at (2, 11).
			int dir = c == p.NextLeft ? -1 : 1;
			Assert.Equal(p.End + new IntVector(dir, 1), c.Start);
			// Inclusive row count: a chunk from y 11 to y 15 has 5 rows.
			int rows = c.End.y - c.Start.y + 1;
			Assert.InRange(rows, gen.MinRowsBeforeFork, gen.MaxRowsBeforeFork);
			// The sideways run, measured outward from the parent's end, is at least the row count
			// and at most rows / MinSlope.
			Assert.InRange((c.End.x - p.End.x) * dir, rows, rows / gen.MinSlope);
			// Walks up to the root, counting one per step; a chunk whose parent is the root has
			// depth 1, and the root must end at the pyramid's centre top.
			int depth = 1;
			for (; p.Parent != null; p = p.Parent) depth++;
			Assert.Equal(new IntVector(0, (int)BaseY), p.End);
			deepest = Math.Max(deepest, depth);
		}
		// With Forks of 2, the deepest chunk is three steps from the root.
		Assert.Equal(gen.Forks + 1, deepest);

		// Clean-up: nothing solid rests on a walkable top; a walkable top over open space beside an open cell is a floating ledge.
		foreach (var t in w.AllBlocksSet.OfType<TraversableBlock>().Where(b => b.y > BaseY))
		{
			var up = w[t.x, t.y + 1];
			// Above a generated walkable top there is only open space, a pickup or an enterable
			// block.
			Assert.True(up == null || up is PickupBlock || up is EnterableBlock, "block on top of " + t.x + "," + t.y);
		}
		// A column absent from the map does not count as open, so the edges of the generated area
		// are not read as gaps.
		Func<int, uint, bool> open = (x, y) => w.Blocks.ContainsKey(x) && !w.Exists(x, y);
		Assert.NotEmpty(w.AllBlocksSet.OfType<FloatingBlock>());
		// For each walkable block with nothing below, it must be a FloatingBlock exactly when one
		// side neighbour is open.
		foreach (var t in w.AllBlocksSet.Where(b => Walkable(b) && !w.Exists(b.x, b.y - 1)))
			Assert.Equal(open(t.x - 1, t.y) || open(t.x + 1, t.y), t is FloatingBlock);
		Assert.All(w.AllBlocksSet.OfType<FloatingBlock>(), f => Assert.False(w.Exists(f.x, f.y - 1)));

		var portals = w.AllBlocksSet.OfType<PortalBlock>().ToList();
		Assert.NotEmpty(portals);
		var buffer = GeneratorValues.PortalConstraints;
		foreach (var p in portals)
		{
			// A portal is the highest block in its column.
			Assert.Equal(p.y, w.Blocks[p.x].Keys.Max());
			Assert.True(Walkable(w[p.x, p.y - 1]));
			// Casting y to int keeps the row difference from wrapping as uint; no two portals lie
			// within BufferX columns and BufferY rows of each other.
			Assert.DoesNotContain(portals, q => q != p && Math.Abs(q.x - p.x) <= buffer.BufferX && Math.Abs((int)q.y - (int)p.y) <= buffer.BufferY);
		}

		var coins = w.AllBlocksSet.OfType<CoinBlock>().ToList();
		Assert.NotEmpty(coins);
		// Coins sit above the side-fill row and rest on a walkable block.
		Assert.All(coins, c => Assert.True(c.y > BaseY + 1 && Walkable(w[c.x, c.y - 1])));
		// The base tier allows no turrets.
		Assert.False(BDifficultyManager.Instance.CurrentDifficulty.AllowedHazards.Turret);
		Assert.Empty(w.AllBlocksSet.OfType<TurretBlock>());
	}

	[Fact]
	public void J7_RoundLoadsThenCraneDropsPlayerThroughCountdownIntoGameplay()
	{
		ChunkGenerator.GenerateTutorial = false;
		// Only 0.05 s is run, so loading is still underway and no player exists yet.
		Load("Gameplay", 0.05f);
		Assert.Equal(GameState.Loading, BGameStateManager.CurrentGameState);
		Assert.Null(Player.PlayerBlock);

		// After 0.8 s more, the countdown has begun, and the block right of the player already has
		// a visual.
		Engine.Run(0.8f);
		var p = Player.PlayerBlock;
		Assert.Equal(GameState.Countdown, BGameStateManager.CurrentGameState);
		Assert.False(BGameplayLoading.isLoading);
		Assert.NotNull(PrefabCache.CurrentCache.Normal1);
		Assert.NotNull(World.Instance[p.x + 1, p.y].TransformHandle);
		Assert.True(GameObject.Find("Crane").activeSelf);
		Assert.NotNull(GameObject.Find("CountdownCanvas(Clone)"));

		// 4 s covers the countdown. The crane, countdown canvas and curtain are gone, and the
		// player's transform is reparented under BlockParent at its cell's world position.
		Engine.Run(4f);
		Assert.Equal(GameState.Gameplay, BGameStateManager.CurrentGameState);
		Assert.Null(GameObject.Find("CountdownCanvas(Clone)"));
		Assert.Null(GameObject.Find("Crane"));
		Assert.Null(GameObject.Find("CurtainL1"));
		Assert.Equal(PlayerBlock.PlayerToWorldSpace(p.x, p.y), p.TransformHandle.position);
		Assert.Same(BWorldRenderer.Instance.BlockParent, p.TransformHandle.parent);
	}

	[Fact]
	public void J19_FreshSaveFirstRoundIsTheTutorial_StepsAdvanceOnTheTaps()
	{
		Load("Title", 3f);
		Click("Accept", 1f);
		Click("PlayButton", 3f);
		Assert.Equal("Gameplay", SceneManager.GetActiveScene().name);
		var tut = UnityEngine.Object.FindObjectOfType<BTutorialController>();
		// Waits for the controller's own flag rather than a fixed time.
		RunUntil(() => BTutorialController.CanStartBlinkingHalves, 12f);
		Assert.Equal(GameState.Tutorial, BGameStateManager.CurrentGameState);
		Engine.Run(0.2f);
		Assert.Equal("Tap the sides of the screen to move and to break blocks.", tut.BubbleText.text);
		Assert.True(GameObject.Find("LeftBlink").GetComponent<UnityEngine.UI.Image>().color.a > 0);

		// Break through the right pads, climb the floating steps left onto the elevator and ride it.
		foreach (var side in "RRRRRRRRRRLLLL")
		{
			// Each 0.6 s tap finishes before the next, and none of the 14 taps (10 right, 4 left)
			// yet steps off the first elevator.
			Assert.False(BTutorialController.HasSteppedOffFirstElevator);
			Click(side == 'R' ? "Right" : "Left", 0.6f);
		}
		Assert.Equal(new[] { 0, 12 }, new[] { Player.PlayerBlock.x, (int)Player.PlayerBlock.y });
		// The 2 s ride ends the tutorial: the flag is cleared, so later rounds are normal.
		Engine.Run(2f);
		Assert.True(BTutorialController.HasSteppedOffFirstElevator);
		Assert.False(ChunkGenerator.GenerateTutorial);
		Assert.Equal(GameState.Countdown, BGameStateManager.CurrentGameState);
		Assert.Equal("You're ready for the big leagues. Good luck!", tut.BubbleText.text);
		Engine.Run(4f);
		Assert.Equal(GameState.Gameplay, BGameStateManager.CurrentGameState);
		// Unity's overloaded == reports a destroyed object as null, so the controller has been
		// destroyed.
		Assert.True(tut == null);
	}

	[Fact]
	public void Difficulty_ChancesLerpByHeight_PortalStepsATierUpToTheLast()
	{
		// Loads the scene with no extra time run; only the difficulty manager is used.
		Load("Gameplay", 0);
		var dm = BDifficultyManager.Instance;
		var range = dm.CurrentDifficulty.ElevatorChance;
		// Row 0 gives Start and RampRows / 2 gives the midpoint (e.g. Start 0.1, End 0.3 gives
		// 0.2); row 1000 gives End.
		Assert.Equal(range.Start, dm.GetLerpedValue(range, 0));
		Assert.Equal((range.Start + range.End) / 2, dm.GetLerpedValue(range, (uint)BDifficultyManager.RampRows / 2), 5);
		Assert.Equal(range.End, dm.GetLerpedValue(range, 1000));
		// Writes the lerped chances for row 1000 into GeneratorValues.
		dm.UpdateMicroValues(1000);
		Assert.Equal(range.End, GeneratorValues.ElevatorSpawnChance);
		Assert.Equal(dm.CurrentDifficulty.SpikeChance.End, GeneratorValues.SpikeSpawnChance);

		var tier0 = dm.CurrentDifficulty;
		dm.IncreaseBaseDifficulty();
		Assert.NotSame(tier0, dm.CurrentDifficulty);
		Assert.True(dm.CurrentDifficulty.AllowedHazards.Turret);
		// Ten more raises reach the last tier; a further raise keeps the same instance rather than
		// wrapping.
		for (int i = 0; i < 10; i++) dm.IncreaseBaseDifficulty();
		var last = dm.CurrentDifficulty;
		dm.IncreaseBaseDifficulty();
		Assert.Same(last, dm.CurrentDifficulty);
		Assert.True(last.Generation.Forks >= tier0.Generation.Forks && last.SpikeChance.End > tier0.SpikeChance.End);
	}

	[Fact]
	public void J28_ValleySetFillsAnEmptyWorldOnly()
	{
		// Runs with no scene loaded, so the world is empty after the relaunch.
		var w = World.Instance;
		DesignedSetGenerator.UpdateChunk(w);
		Assert.Equal(Enumerable.Range(-4, 9), w.Blocks.Keys.OrderBy(x => x));
		// Per-column bounds for the top row, indexed by x + 4: column 0 (index 4) tops out at row
		// 1 exactly, and column -4 between rows 5 and 8.
		int[] low = { 5, 5, 4, 2, 1, 2, 4, 5, 5 }, high = { 8, 7, 6, 2, 1, 2, 6, 7, 8 };
		for (int x = -4; x <= 4; x++)
		{
			var col = w.GetAllBlocksInColumn(x);
			Assert.True(col[0].isBase<Block>() && col[0].y == 0);
			Assert.InRange((int)col.Last().y, low[x + 4], high[x + 4]);
			// The column has no gaps: its count minus one equals its top row.
			Assert.Equal(col.Count - 1, (int)col.Last().y);
			Assert.True(col.Last().isBase<TraversableBlock>());
			Assert.All(col.Skip(1).Take(col.Count - 2), b => Assert.True(b.isBase<BreakableBlock>()));
		}

		int count = w.AllBlocksSet.Count;
		// A second call on a filled world adds nothing.
		DesignedSetGenerator.UpdateChunk(w);
		Assert.Equal(count, w.AllBlocksSet.Count);
	}

	[Fact]
	public void J29_PathTakesNeighbouringCellsAndAnswersContainsFromIt()
	{
		var path = new PathVector(Direction.Right);
		// A first cell is accepted. A diagonal neighbour and a repeat of the last cell are also
		// accepted, while a cell two columns away and null are refused.
		Assert.True(path.AddToPath(2, 3));
		Assert.True(path.AddToPath(3, 4));
		Assert.True(path.AddToPath(new IntVector(3, 4)));
		Assert.False(path.AddToPath(5, 4));
		Assert.False(path.AddToPath(null));
		Assert.Equal("(2, 3) :: (3, 4) :: (3, 4)", path.ToString());
		Assert.True(path.ContainsPoint(2, 3));
		Assert.True(path.ContainsPoint(new IntVector(3, 4)));
		Assert.False(path.ContainsPoint(5, 4));
		Assert.False(new PathVector(Direction.Left).ContainsPoint(0, 0));
	}

	[Fact]
	public void J29_SegmentIntersectionCases()
	{
		IntVector at;
		// Segments touching at an endpoint, or crossing diagonals, report the shared point (2, 2).
		Assert.True(new LineSegment(0, 0, 2, 2).Intersects(new LineSegment(2, 0, 2, 4), out at));
		Assert.Equal(new IntVector(2, 2), at);
		Assert.True(new LineSegment(0, 0, 4, 4).Intersects(new LineSegment(0, 4, 4, 0), out at));
		Assert.Equal(new IntVector(2, 2), at);
		Assert.False(new LineSegment(0, 0, 10, 0).Intersects(new LineSegment(-5, -5, -5, 5), out at));
		Assert.False(new LineSegment(0, 0, 10, 0).Intersects(new LineSegment(15, -5, 15, 5), out at));
		Assert.False(new LineSegment(0, 0, 6, 0).Intersects(new LineSegment(3, 1, 3, 5), out at));
		Assert.False(new LineSegment(0, 0, 2, 0).Intersects(new LineSegment(10, -1, 10, 1), out at));
		Assert.False(new LineSegment(0, 0, 4, 0).Intersects(new LineSegment(0, 1, 4, 1), out at));
		// Overlapping segments on the same line report an intersection but set no single point.
		Assert.True(new LineSegment(0, 0, 4, 0).Intersects(new LineSegment(2, 0, 6, 0), out at));
		Assert.Null(at);
		Assert.False(new LineSegment(0, 0, 2, 0).Intersects(new LineSegment(5, 0, 8, 0), out at));
	}
}
