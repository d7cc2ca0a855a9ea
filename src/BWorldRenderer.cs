/*
 * Loads the gameplay world in one staged coroutine. It fills the prefab cache, generates the
 * environment, adds the player and pre-fills the block, hazard and effect pools. It then creates
 * the background, starts the camera, chunk pruning and music, and finally builds the player
 * visual. Most pools get a fixed fill at once, and the rest is filled over later frames by
 * coroutines sized from block counts in the world. Once loading ends, each pre-move input event
 * restarts a sweep that creates and shows visuals for blocks near the player and hides farther
 * ones.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;
using System.Linq;

/// <summary>
/// MonoBehaviour representation of the client game world
/// </summary>
public class BWorldRenderer : MonoBehaviour {

	/// <summary>
	/// Static accessor to the singleton instance of this instance.
	/// </summary>
	public static BWorldRenderer Instance;

	/// <summary>
	/// The master block parent grouping object. All blocks created via 'block.CreateVisual' is created as a child of this.
	/// </summary>
	public Transform BlockParent {
		get;
		private set;
	}

	private ChunkGenerator currentGenerator;

	/// <summary>
	/// Initializes the <see cref="BWorldRenderer"/> renderer.
	/// 1. Creates the GameObject that all <see cref="Block"/>s are parented to.
	/// 2. Fills the prefab cache and generates the current environment with the <see cref="ChunkGenerator"/>.
	/// 3. Adds the player, fills the block pools and creates the Player <see cref="Block"/> visual.
	/// </summary>
	IEnumerator Start() {

		// The loading flag stays true until the player visual exists.
		BGameplayLoading.isLoading = true;

		Instance = this;

		BlockParent = new GameObject("regularParent").transform;

		BlockParent.SetParent(transform);

		BlockParent.gameObject.AddComponent<BDisablePrinter>();

		currentGenerator = new ChunkGenerator();

		// The cache must be filled before generation, and generation must finish before any count
		// below, since the counts read World.Instance.AllBlocksSet.
		yield return StartCoroutine(PrefabCache.FillCache());

		yield return StartCoroutine(currentGenerator.CreateCurrentEnvironment(World.Instance, BDifficultyManager.Instance.CurrentDifficulty.Generation.Forks));

		World.Instance.AddPlayer();

		BreakableBlock.CrystalPool.Fill(30);

		CrateBlock.CratePool.Fill(20);

		// The coroutine is given the crate total minus the 20 already filled; for example, 35
		// crates in the world gives 15 more.
		StartCoroutine(CrateBlock.CratePool.Fill(count<CrateBlock>() - 20, 10));

		TraversableBlock.TraversablePool.Fill(30);

		// Only blocks whose isBase check holds are counted here.
		StartCoroutine(TraversableBlock.TraversablePool.Fill(count<TraversableBlock>(_mustUseBase: true) - 30, 10));

		yield return null;

		FloatingBlock.FloatingPool.Fill(10);

		StartCoroutine(FloatingBlock.FloatingPool.Fill(count<FloatingBlock>() - 10, 10));

		// The elevator pools are filled only when the difficulty's elevator chance can be above
		// zero.
		if (BDifficultyManager.Instance.CurrentDifficulty.ElevatorChance.End > 0) {
			StartCoroutine(ElevatorBlock.ElevatorPool.Fill(count<ElevatorBlock>(), 5));
			ElevatorBlock.ElevatorMidPool.Fill(15);
		}

		if (BDifficultyManager.Instance.CurrentDifficulty.AllowedHazards.Spikes) {
			StartCoroutine(SpikeBlock.SpikePool.Fill(count<SpikeBlock>(), 20));
		}
		if (BDifficultyManager.Instance.CurrentDifficulty.AllowedHazards.Turret) {
			StartCoroutine(TurretBlock.TurretPool.Fill(count<TurretBlock>(), 20));
		}
		if (BDifficultyManager.Instance.CurrentDifficulty.AllowedHazards.Slime) {
			StartCoroutine(BProjectileTrainGenerator.SlimeBallPool.Fill(120, 30));
		}

		PfxPoolManager.FillPoolForCurrent();

		BreakableBlock.BreakablePool.Fill(50);

		StartCoroutine(BreakableBlock.BreakablePool.Fill(count<BreakableBlock>(_mustUseBase: true) - 50, 10));

		var bgPicker = FindObjectOfType<BBackgroundPicker>();

		bgPicker.CreateBackgroundForEnvironment();

		BCameraCreepAndFollow.Go(Player.PlayerBlock, true);

		StartCoroutine(waitToPrune());

		PrefabCache.LoadAudio();

		float songIntroPercent = BAudioManager.GameplaySongIntroPercents[EnvironmentManager.CurrentEnvironment];

		// An intro percent of zero passes null instead of the intro clip.
		StartCoroutine(BAudioManager.Instance.PlayMusic(PrefabCache.CurrentSong, Mathf.Approximately(songIntroPercent, 0) ? null : PrefabCache.CurrentIntro, songIntroPercent));

		yield return null;

		var player = Player.PlayerBlock.CreateVisual();
		player.transform.SetParent(BlockParent, true);

		BGameplayLoading.isLoading = false;

		yield return null;
		// The sweep ignores its target block, so this first call simply runs it once for the
		// player's starting position.
		updateWorld(World.Instance[Player.PlayerBlock.x, Player.PlayerBlock.y - 1]);
		// This handler is unsubscribed in OnDestroy.
		BInputManager.HandleBeforePlayerMoved += updateWorld;

		yield return new WaitForSeconds(1f);

		BAudioManager.Instance.PlayAmbience(PrefabCache.CurrentAmbience);

	}

	private void OnDestroy() {
		Destroy(BlockParent.gameObject);
		BlockParent = null;
		BInputManager.HandleBeforePlayerMoved -= updateWorld;
		Instance = null;
	}

	/// <summary>
	/// Counts world blocks of type T, either by type test or, with _mustUseBase, by
	/// isBase&lt;T&gt;.
	/// </summary>
	private int count<T>(bool _mustUseBase = false) where T : Block {
		if (_mustUseBase) {
			return (from bl in World.Instance.AllBlocksSet where bl.isBase<T>() select bl).Count();
		}
		return (from bl in World.Instance.AllBlocksSet where bl is T select bl).Count();
	}

	/// <summary>
	/// Every 3 seconds, outside special mode with the player above row 10, chunks are pruned below
	/// 10 rows under the player; at y 25, the cutoff is 15. It then starts itself again.
	/// </summary>
	private IEnumerator waitToPrune() {
		yield return new WaitForSeconds(3f);
		if (!World.InSpecial &&
			Player.PlayerBlock != null &&
			Player.PlayerBlock.y > 10) {
			World.Instance.PruneChunks(Player.PlayerBlock.y - 10, currentGenerator);
		}
		StartCoroutine(waitToPrune());
	}

	private IEnumerator hideUnSeeableBlocks() {
		var blocks = World.Instance.Blocks;
		// For one column offset, this creates missing visuals within 5 columns and 24 rows of the
		// player. It then sets every existing visual active only when it is inside that range. A
		// block whose visual comes back null is skipped.
		Action<int> hideImpl = (int delX) => {
			int x = Player.PlayerBlock.x + delX;
			if (blocks.ContainsKey(x)) {
				var byX = blocks[x];
				var byYs = byX.Values;
				foreach (var block in byYs) {
					if (block == Player.PlayerBlock) {
						continue;
					}
					bool xCheck = Mathf.Abs(delX) < 6;
					bool yCheck = Mathf.Abs((int)(Player.PlayerBlock.y - block.y)) < 25;
					if (xCheck && yCheck && block.TransformHandle == null) {
						GameObject blockVisual = block.CreateVisual();
						if (blockVisual != null) {
							blockVisual.transform.parent = BlockParent;
						} else {
							continue;
						}
					}
					if (block.TransformHandle) {
						block.SetActive(yCheck && xCheck);
					}
				}
			}
		};

		// The sweep walks outward one column pair per frame. With columns -3 to 8 and the player
		// at 2, the furthest distance is 6, so it takes 7 frames.
		var sorted = from kv in blocks select kv.Key into x orderby x select x;
		int furthestLeft = Mathf.Abs(sorted.First() - Player.PlayerBlock.x);
		int furthestRight = Mathf.Abs(sorted.Last() - Player.PlayerBlock.x);
		int furthest = Mathf.Max(furthestLeft, furthestRight);
		for (int delX = 0; delX <= furthest; delX++) {
			hideImpl(delX);
			if (delX > 0) {
				hideImpl(-delX);
			}
			yield return null;
		}
	}

	private void updateWorld(Block _target) {
		// Starting and stopping by name lets a new move cancel a sweep that is still in progress.
		StopCoroutine(nameof(hideUnSeeableBlocks));
		StartCoroutine(nameof(hideUnSeeableBlocks));
	}

}
