/*
 * Base for hazard spawners. A coroutine calls spawnHazard during gameplay and then waits a random
 * time between MinSpawnTime and MaxSpawnTime. StopHazardAndCleanUp waits, destroys the helper
 * objects and stops every coroutine. The static horizontalSpawners list is shared by all spawners
 * and records the rows already used by horizontal hazards.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BHazardSpawner : MonoBehaviour
{
  /// <summary>
  /// Only its last entry is read, by canSpawnHazard.
  /// </summary>
  protected static LinkedList<uint> horizontalSpawners = new LinkedList<uint>();
  protected List<GameObject> helperAssets = new List<GameObject>();
  
  public float MinSpawnTime = 3.0f;
  public float MaxSpawnTime = 6.0f;

  public static void Reset()
  {
    horizontalSpawners.Clear();
    var hazardSpawners = FindObjectsOfType<BHazardSpawner>();
    foreach (var spawner in hazardSpawners)
    {
      foreach (var helper in spawner.helperAssets)
      {
        Destroy(helper);
      }
      spawner.helperAssets.Clear();
    }
  }

  public void StopHazardAndCleanUp(float _delay = 0.0f)
  {
    StartCoroutine(waitDelayAndPause(_delay));
  }

  public virtual void RestartSpawning()
  {
    StartCoroutine(waitDelayAndSpawn());
  }

  protected virtual void spawnHazard()
  {
    
  }

  protected virtual IEnumerator waitDelayAndSpawn()
  {
    if (Player.PlayerBlock != null && !World.InSpecial && BGameStateManager.CurrentGameState == GameState.Gameplay)
    {
      spawnHazard();
    }
    yield return new WaitForSeconds(UnityEngine.Random.Range(MinSpawnTime, MaxSpawnTime));
    // Each pass starts a new coroutine instead of looping.
    StartCoroutine(waitDelayAndSpawn());
  }

  protected static bool canSpawnHazard(uint _blockLevel)
  {
    // If the last recorded row is 12, row 14 passes and row 13 does not. With an empty list, any
    // row above 1 passes.
    uint lastSpawn = horizontalSpawners.Count > 0 ? horizontalSpawners.Last.Value : 0;
    return _blockLevel > lastSpawn + 1;
  }

  private IEnumerator waitDelayAndPause(float _delay)
  {
    yield return StartCoroutine(BCoroutine.WaitForRealSecondsImpl(_delay));

    foreach (var helper in helperAssets)
    {
      Destroy(helper);
    }
    helperAssets.Clear();

    // This also stops the spawn loop, so RestartSpawning is needed to resume.
    StopAllCoroutines();
  }
}
