/*
 * Drops blocks onto the grid around the player. A timed loop targets the player's own cell. A
 * helper loop targets side cells that would connect to terrain above. Each target gets a blinking
 * pooled reticule, then a block visual flies in and lands. The block is added to the world, or, if
 * the player stands there, counts as a hit. currentlyBeingAdded holds pending blocks so a cell is
 * not targeted again while its drop is pending. helperAssets holds the live reticules so cleanup
 * can remove them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class BIncomingBlockSpawner : BHazardSpawner
{
  public delegate void OnIncomingBlockHitPlayer();
  public static event OnIncomingBlockHitPlayer HandleIncomingBlockHitPlayer;

  public GameObject ReticulePrefab;
  public AudioClip ReticuleAppearSound;
  public AudioClip ReticuleWarningSound;
  public AudioClip LandingSound;
  public AudioClip[] LaunchSounds;
  public float ReticuleBlinkTime = 3.0f;
  public float IncomeTime = 0.75f;

  /// <summary>
  /// Static, so it is shared by all instances and built once from the first instance's prefab.
  /// </summary>
  private static ObjectPool reticulePool;
  /// <summary>
  /// Stored so a cancel can stop every pending blink at once.
  /// </summary>
  private readonly ICollection<Coroutine> allBlinkCoroutines = new HashSet<Coroutine>();
  private readonly HashSet<Block> currentlyBeingAdded = new HashSet<Block>();

  private void Start()
  {
    StartCoroutine(waitDelayAndSpawn());
    StartCoroutine(helperSpawner());

    // Both loops reach the pool only after their first yield, so creating it after starting them
    // still works.
    if (reticulePool == null)
    {
      reticulePool = new ObjectPool(() => Instantiate(ReticulePrefab));
    }
    StartCoroutine(reticulePool.Fill(10, 2));
  }

  public override void RestartSpawning()
  {
    // Drops cut off by the stop never land: their cells are freed and their visuals go.
    foreach (var block in currentlyBeingAdded)
    {
      if (block.TransformHandle)
      {
        Destroy(block.TransformHandle.gameObject);
      }
    }
    currentlyBeingAdded.Clear();
    // The base call starts this class's overridden spawn loop. The helper loop is restarted
    // separately because StopHazardAndCleanUp stopped every coroutine.
    base.RestartSpawning();
    StartCoroutine(helperSpawner());
  }

  protected override IEnumerator waitDelayAndSpawn()
  {
    yield return new WaitForSeconds(0.1f);
    while (true)
    {
      if (Player.PlayerBlock != null && !World.InSpecial 
        && BGameStateManager.CurrentGameState == GameState.Gameplay
        && BDifficultyManager.Instance.CurrentDifficulty.AllowedHazards.Incoming)
      {
        // A non-quick drop, so the reticule blinks for the full ReticuleBlinkTime.
        spawnSingleBlock(Player.PlayerBlock.x, Player.PlayerBlock.y, false);
      }
      // A higher IncomingDifficulty shortens the wait. With 3 s and 6 s bounds and a difficulty of
      // 1.5, waits fall between 2 and 4 s.
      yield return new WaitForSeconds(UnityEngine.Random.Range(
        MinSpawnTime / BDifficultyManager.Instance.CurrentDifficulty.AllowedHazards.IncomingDifficulty,
        MaxSpawnTime / BDifficultyManager.Instance.CurrentDifficulty.AllowedHazards.IncomingDifficulty));
    }
  }

  private IEnumerator checkForConnectionAndSpawn(int _x, uint _y, int _delX, float _delay)
  {
    yield return new WaitForSeconds(_delay);
    World world = World.Instance;
    
    // Example: _delX = 1 with the player at (4, 10). Cells (5, 9) and (5, 10) must be empty. A
    // block then drops at (5, 10) if (6, 12), (7, 11) or (6, 13) is occupied, or else if (5, 11)
    // is.
    if (world[_x + _delX, _y - 1] == null && world[_x + _delX, _y] == null)
    {
      if (world[_x + _delX + _delX, _y + 2] != null || world[_x + _delX + _delX + _delX, _y + 1] != null
      || world[_x + _delX + _delX, _y + 3] != null)
      {
        spawnSingleBlock(_x + _delX, _y, true);
      }
      else if (world[_x + _delX, _y + 1] != null)
      {
        spawnSingleBlock(_x + _delX, _y, true);
      }
    }
  }

  private IEnumerator helperSpawner()
  {
    while (true)
    {
      if (Player.PlayerBlock != null && !World.InSpecial && BGameStateManager.CurrentGameState == GameState.Gameplay)
      {
        uint playerYCoord = Player.PlayerBlock.y;
        int playerXCoord = Player.PlayerBlock.x;
        // The position is sampled now, and each side gets its own delay of up to 0.5 s. The check
        // therefore runs against where the player was.
        StartCoroutine(checkForConnectionAndSpawn(playerXCoord, playerYCoord, 1, UnityEngine.Random.Range(0f, 0.5f)));
        StartCoroutine(checkForConnectionAndSpawn(playerXCoord, playerYCoord, -1, UnityEngine.Random.Range(0f, 0.5f)));
      }
      yield return new WaitForSeconds(UnityEngine.Random.Range(0.5f, 1.0f));
    }
  }

  private void spawnSingleBlock(int _x, uint _y, bool _quick)
  {
    Block block = World.Instance[_x, _y];
    Block below = World.Instance[_x, _y - 1];
    Block above = World.Instance[_x, _y + 1];
    // This lookup keeps at most one pending drop per cell.
    if (currentlyBeingAdded.SingleOrDefault(
      bl => bl.x == _x && bl.y == _y) == null)
    {
      // The target must be empty or hold the player, and must rest on nothing or on a traversable
      // block.
      if (block == null || block == Player.PlayerBlock)
      {
        if (below == null || below.isBase<TraversableBlock>())
        {
          Block b;
          // If the cell above is occupied, or has a drop pending, the new block is a
          // BreakableBlock. Otherwise it is a TraversableBlock.
          if (above != null || currentlyBeingAdded.SingleOrDefault(
            bl => bl.x == _x && bl.y == _y + 1) != null)
          {
            b = new BreakableBlock(_x, _y, 1);
          }
          else
          {
            b = new TraversableBlock(_x, _y);
          }
          currentlyBeingAdded.Add(b);

          GameObject reticule = reticulePool.Acquire();
          reticule.transform.position = Block.BlockSpaceToWorldSpace(_x, _y);
          helperAssets.Add(reticule);
          allBlinkCoroutines.Add(
            StartCoroutine(blinkReticleAndBringInBlock(reticule.GetComponent<tk2dSprite>(), b, _quick)));
        }
      }
    }
  }

  private IEnumerator blinkReticleAndBringInBlock(tk2dSprite _reticule, Block _block, bool _quick)
  {
    // Cancels every pending drop of this spawner, not just this one. It stops all blink
    // coroutines, including the one running it, returns all reticules to the pool and destroys the
    // visuals of pending blocks.
    Action doCancel = () =>
    {
      foreach (var routine in allBlinkCoroutines)
      {
        StopCoroutine(routine);
      }
      foreach (var reticule in helperAssets)
      {
        reticulePool.Release(reticule);
      }
      foreach (var block in currentlyBeingAdded)
      {
        if (block.TransformHandle)
        {
          Destroy(block.TransformHandle.gameObject);
        }
      }
      helperAssets.Clear();
      currentlyBeingAdded.Clear();
      allBlinkCoroutines.Clear();
    };
    float timer = 0.0f;
    float alphaVal = 0.0f;
    BAudioManager.Instance.CreateAndPlayAudio(ReticuleAppearSound, false, 0.7f, AudioType.Sfx);
    bool hasPlayedWarningSound = false;
    // Quick drops from the helper loop blink for only 0.25 s.
    float timeToCompare = _quick ? 0.25f : ReticuleBlinkTime;
    // The loop also ends early when play is no longer allowed, and that leads to the cancel below.
    while (timer < timeToCompare && BGameStateManager.PlayerAllowedToPlay)
    {
      // PingPong swings green and blue between 0 and 1, so the reticule flashes between red and
      // white.
      _reticule.color = new Color(1.0f, Mathf.PingPong(alphaVal, 1.0f), Mathf.PingPong(alphaVal, 1.0f), 1.0f);
      // With ReticuleBlinkTime 3, the colour cycles at rate 3 for about the first 1.98 s. Then the
      // warning plays once and the rate triples. A 0.25 s quick blink ends before this point, so
      // no warning plays.
      if (timer < ReticuleBlinkTime * 0.66f)
      {
        alphaVal += Time.deltaTime * 3.0f;
      }
      else
      {
        if (!hasPlayedWarningSound)
        {
          BAudioManager.Instance.CreateAndPlayAudio(ReticuleWarningSound, false, 0.7f, AudioType.Sfx);
          hasPlayedWarningSound = true;
        }
        alphaVal += Time.deltaTime * 9.0f;
      }
      timer += Time.deltaTime;
      yield return null;
    }
    reticulePool.Release(_reticule.gameObject);
    helperAssets.Remove(_reticule.gameObject);

    if (!BGameStateManager.PlayerAllowedToPlay)
    {
      doCancel();
      yield break;
    }

    // The visual flies on the IncomingBlocks sorting layer and is moved to Terrain on landing.
    var go = _block.CreateVisual(false);
    go.transform.SetParent(BWorldRenderer.Instance.BlockParent, true);
    Renderer[] rends = go.GetComponentsInChildren<Renderer>();
    foreach (var rend in rends)
    {
      rend.sortingLayerName = "IncomingBlocks";
    }

    BAudioManager.Instance.CreateAndPlayAudio(LaunchSounds[UnityEngine.Random.Range(0, LaunchSounds.Length)], false, 0.65f, AudioType.Sfx);

    timer = 0.0f;
    Vector3 originalPos = go.transform.position;
    // First half: the block starts 1000 units to a random side, rises to 300 units above its
    // target, scales to 2.5 and tilts 15 degrees.
    int directionSign = UnityEngine.Random.value <= 0.5f ? -1 : 1;
    go.transform.position = originalPos + new Vector3(directionSign * 1000, 0.0f);
    iTween.RotateTo(go, iTween.Hash("z", 15 * directionSign
      , "time", IncomeTime / 2.0f, "easeType", iTween.EaseType.easeOutSine));
    iTween.MoveTo(go,  iTween.Hash("x", originalPos.x
      , "y", originalPos.y + 300.0f
      , "time", IncomeTime / 2.0f
      , "easeType", iTween.EaseType.easeOutQuad));
    iTween.ScaleTo(go, iTween.Hash("scale", 2.5f * Vector3.one
      , "time", IncomeTime / 2.0f, "easeType", iTween.EaseType.easeOutQuad));
    yield return new WaitForSeconds(IncomeTime / 2.0f);
    // If play is lost, or the visual is gone, at the midpoint, every pending drop is cancelled.
    if (!BGameStateManager.PlayerAllowedToPlay || !go)
    {
      Destroy(go);
      doCancel();
      yield break;
    }

    // Second half: the block bounces down onto the target, shrinks back to unit scale and tilts
    // slightly the other way.
    iTween.MoveTo(go, iTween.Hash("y", originalPos.y
      , "time", IncomeTime / 2.0f, "easeType", iTween.EaseType.easeOutBounce));
    iTween.ScaleTo(go, iTween.Hash("scale", Vector3.one
      , "time", IncomeTime / 4.0f, "easeType", iTween.EaseType.easeOutQuad));
    iTween.RotateTo(go, iTween.Hash("z", -5 * directionSign
      , "time", IncomeTime / 2.0f, "easeType", iTween.EaseType.easeOutExpo));

    // Landing takes effect at 0.4 of IncomeTime, before the half-length bounce tween ends.
    yield return new WaitForSeconds(IncomeTime * 0.4f);

    foreach (var rend in rends)
    {
      rend.sortingLayerName = "Terrain";
    }

    var pfx = PfxPoolManager.GetBreakPfx();
    pfx.transform.position = _block.TransformHandle.position + new Vector3(0.0f, GameplayCameraSettings.BlockSize * 0.3f, 0.0f);
    BAudioManager.Instance.CreateAndPlayAudio(LandingSound, false, 0.6f, AudioType.Sfx);

    // Removing the block first frees the cell for new targets whatever the outcome.
    currentlyBeingAdded.Remove(_block);
    // Landing on the player's cell counts as a hit: the shield breaks or the event fires, and the
    // block never enters the world.
    if (Player.PlayerBlock.x == _block.x && Player.PlayerBlock.y == _block.y && HandleIncomingBlockHitPlayer != null)
    {
      if (!Player.PlayerBlock.BreakShield())
      {
        if (!Player.PlayerBlock.IsInvulnerable)
        {
          HandleIncomingBlockHitPlayer.Invoke();
        }
      }
      else
      {
        Player.PlayerBlock.PlayerGameObject.AddComponent<BInvulnerable>();
      }
      Destroy(go);
    }
    else
    {
      World.Instance.AddBlock(_block);
      Block below = World.Instance[_block.x, _block.y - 1];
      // A traversable block under the landed one is replaced by a BreakableBlock in the same cell.
      // The new block shares the chunk handle and gets its own visual.
      if (below is TraversableBlock)
      {
        var converted = new BreakableBlock(_block.x, _block.y - 1);
        World.Instance.AddBlock(converted);
        converted.ChunkHandle = below.ChunkHandle;
        converted.CreateVisual(false);
        converted.TransformHandle.SetParent(BWorldRenderer.Instance.BlockParent);
      }

      yield return new WaitForSeconds(IncomeTime * 0.1f);

      iTween.RotateTo(go, iTween.Hash("z", 0, "time", 0.2f
        , "easeType", iTween.EaseType.easeOutBack));
      // After a short pause, tweens are stopped and the visual is snapped exactly to its target,
      // upright and at unit scale.
      iTween.Stop(go);
      go.transform.position = originalPos;
      go.transform.rotation = Quaternion.identity;
      go.transform.localScale = Vector3.one;
    }
  }
}
