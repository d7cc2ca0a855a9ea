/*
 * Spawns a train prefab PlayerDelta rows above the player at intervals scaled by SlimeDifficulty.
 * Each train's row is recorded in the shared horizontalSpawners list. The next train must then be
 * at least two rows higher. Trains go into helperAssets for cleanup.
 */
using UnityEngine;
using System.Collections;

//Chu Chu Train!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!
public class BProjectileSpawner : BHazardSpawner
{
  public uint PlayerDelta = 10;

  private void Start()
  {
    StartCoroutine(waitDelayAndSpawn());
  }

  protected override void spawnHazard()
  {
    if (BDifficultyManager.Instance.CurrentDifficulty.AllowedHazards.Slime 
      && canSpawnHazard(Player.PlayerBlock.y + PlayerDelta))
    {
      createTrain(Player.PlayerBlock.y + PlayerDelta);
    }
  }

  protected override IEnumerator waitDelayAndSpawn()
  {
    yield return new WaitForSeconds(0.1f);
    while (true)
    {
      if (Player.PlayerBlock != null && !World.InSpecial && BGameStateManager.CurrentGameState == GameState.Gameplay)
      {
        spawnHazard();
      }
      yield return new WaitForSeconds(UnityEngine.Random.Range(
        MinSpawnTime / BDifficultyManager.Instance.CurrentDifficulty.AllowedHazards.SlimeDifficulty,
        MaxSpawnTime / BDifficultyManager.Instance.CurrentDifficulty.AllowedHazards.SlimeDifficulty));
    }
  }

  private void createTrain(uint _y)
  {
    horizontalSpawners.AddLast(_y);
    var train = Instantiate(PrefabCache.CurrentCache.Train);
    helperAssets.Add(train);
    var pos = Block.BlockSpaceToWorldSpace(0, _y);
    // The y comes from block space, and the x from the camera.
    pos.x = Camera.main.transform.position.x;
    train.transform.position = pos;
  }
}
