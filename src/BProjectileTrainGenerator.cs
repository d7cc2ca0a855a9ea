/*
 * Builds a row of 30 pooled slime balls as children. The row is activated when the player climbs
 * to within 8 blocks below it. It then recentres on the camera and slides left or right at a speed
 * scaled by difficulty. Only balls near the player are shown. Once the player is more than 8
 * blocks above the row, every ball goes back to the pool.
 */
using UnityEngine;

public class BProjectileTrainGenerator : MonoBehaviour
{
  private const int projectileCount = 30;

  public static ObjectPool SlimeBallPool = new ObjectPool(
    () => Instantiate(PrefabCache.CurrentCache.Slime)
    );

  private int spacingInterval = 6;
  private float speed = 300f;
  private float inRangeWorldSpaceDeltaY = 8 * GameplayCameraSettings.BlockSize;

  private Direction direction;
  private bool inRange = false;

  private void Start()
  {
    // A SlimeDifficulty of 1.1 or more tightens spacing to 5 blocks. Speed scales linearly, so 1.5
    // gives 450 per second.
    spacingInterval = BDifficultyManager.Instance.CurrentDifficulty.AllowedHazards.SlimeDifficulty >= 1.1 ? 5 : 6;
    speed *= BDifficultyManager.Instance.CurrentDifficulty.AllowedHazards.SlimeDifficulty;
    transform.position = new Vector2(0.0f, transform.position.y);
    // With spacing 6, xPos starts at -90 + 3 = -87 and the 30 balls run to 87 in block units.
    int xPos = spacingInterval * -projectileCount / 2 + spacingInterval / 2;
    for (int i = 0; i < projectileCount; i++)
    {
      makeProjectileInstance(xPos);
      xPos += spacingInterval;
    }
    if (Random.value <= 0.5f)
    {
      direction = Direction.Right;
    }
    else
    {
      direction = Direction.Left;
    }
    for (int i = 0; i < transform.childCount; i++)
    {
      var child = transform.GetChild(i);
      // A negative x scale mirrors each ball when moving left. All balls start inactive.
      child.transform.localScale = new Vector3(direction == Direction.Left ? -1 : 1, 1, 1);
      child.gameObject.SetActive(false);
    }
  }

  private void Update()
  {
    if (BGameStateManager.CurrentGameState != GameState.Gameplay) return;
    if (!inRange)
    {
      // This triggers once, when the row's y falls below the player's y plus 8 blocks. The x then
      // snaps to the camera.
      if (transform.position.y < Player.PlayerBlock.TransformHandle.position.y + inRangeWorldSpaceDeltaY)
      {
        inRange = true;
        var pos = transform.position;
        pos.x = Camera.main.transform.position.x;
        transform.position = pos;
      }
    }
    if (inRange)
    {
      int visibilityRangeX = 6 * GameplayCameraSettings.BlockSize;
      // Only balls within 6 blocks horizontally of the player stay active.
      float playerX = Player.PlayerBlock.TransformHandle.position.x;
      for (int i = 0; i < transform.childCount; i++)
      {
        var child = transform.GetChild(i);
        var childX = child.gameObject.transform.position.x;
        child.gameObject.SetActive(Mathf.Abs(playerX - childX) < visibilityRangeX);
      }
      if (BGameStateManager.CurrentGameState == GameState.Gameplay)
      {
        transform.Translate(Vector2.right
          * (direction == Direction.Left ? -speed : speed) * Time.deltaTime);
      }

      if (transform.position.y + inRangeWorldSpaceDeltaY < Player.PlayerBlock.TransformHandle.position.y)
      {
        // This loop ends only if Release detaches each ball from this transform.
        while (transform.childCount > 0)
        {
          SlimeBallPool.Release(transform.GetChild(transform.childCount - 1).gameObject);
        }
      }
    }
  }

  private void makeProjectileInstance(int _xPos)
  {
    GameObject ball = SlimeBallPool.Acquire();
    ball.transform.parent = transform;
    // Only the x of the conversion is used. The local y of 0 keeps the balls on the generator's
    // row.
    var spawnPos = Block.BlockSpaceToWorldSpace(_xPos, 0);
    ball.transform.localPosition = new Vector2(spawnPos.x, 0);
  }
}
