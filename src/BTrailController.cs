using UnityEngine;

/// <summary>
/// On the player: leaves the equipped trail's effect behind each move. Trail.None shows nothing.
/// </summary>
public class BTrailController : MonoBehaviour
{
	private const float trailLifeTime = 0.5f;

	private GameObject trailPrefab;

	private void Awake()
	{
		if (Player.CurrentTrail != Trail.None)
		{
			trailPrefab = Resources.Load<GameObject>("Prefabs/Trails/" + Player.CurrentTrail.ToString());
		}
	}

	/// <summary>
	/// Spawns the trail at the player, facing away from _dir (-1 left, 1 right).
	/// </summary>
	public void PlayMoveTrail(int _dir)
	{
		if (trailPrefab == null)
		{
			return;
		}
		GameObject trail = Instantiate(trailPrefab, transform.position, Quaternion.identity) as GameObject;
		Vector3 scale = trail.transform.localScale;
		scale.x = Mathf.Abs(scale.x) * (_dir < 0 ? -1 : 1);
		trail.transform.localScale = scale;
		Destroy(trail, trailLifeTime);
	}
}
