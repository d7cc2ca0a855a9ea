using UnityEngine;
using System;
using System.Collections;

/// <summary>
/// On the main camera: eases toward the player's row and column, and while creeping in Gameplay
/// rises at least creepRowsPerSecond on its own. A player below the bottom edge raises
/// HandleTargetOffScreen.
/// </summary>
public class BCameraCreepAndFollow : MonoBehaviour
{
	public static event Action HandleTargetOffScreen;

	private const float creepRowsPerSecond = 0.25f;
	private const float defaultLerpRate = 4f;
	private const float elevatorLerpRate = 10f;
	private const float jumpOnElevatorLerpRate = 2f;

	/// <summary>
	/// World y of the block row under the player, as PlayerBlock.PlayerToWorldSpace gives it.
	/// </summary>
	public float TargetRow;

	private Block target;
	private bool creep;
	private float targetX;
	private float lerpRate = defaultLerpRate;
	private bool followTransform;
	private bool recentering;

	/// <summary>
	/// Follows _target with the main camera, adding this component when missing; _creep makes
	/// the camera rise on its own during Gameplay.
	/// </summary>
	public static void Go(Block _target, bool _creep = false)
	{
		BCameraCreepAndFollow cam = Camera.main.GetComponent<BCameraCreepAndFollow>();
		if (cam == null)
		{
			cam = Camera.main.gameObject.AddComponent<BCameraCreepAndFollow>();
		}
		cam.target = _target;
		cam.creep = _creep;
		cam.SetToDefaultLerpRate();
		cam.centerOnTarget();
	}

	/// <summary>
	/// True when _pos is below the bottom edge of the main camera's view.
	/// </summary>
	public static bool WillPlayerBeOffScreen(Vector3 _pos)
	{
		Camera cam = Camera.main;
		return _pos.y < cam.transform.position.y - GameplayCameraSettings.TargetWidth / cam.aspect / 2f;
	}

	public void SetToDefaultLerpRate()
	{
		lerpRate = defaultLerpRate;
		followTransform = false;
	}

	public void SetToElevatorLerpRate()
	{
		lerpRate = elevatorLerpRate;
		followTransform = true;
	}

	public void SetToJumpOnElevatorLerpRate()
	{
		lerpRate = jumpOnElevatorLerpRate;
		followTransform = true;
	}

	/// <summary>
	/// Aims at the column the player moves or breaks toward.
	/// </summary>
	public void LeadCamera(int _dir)
	{
		targetX = Block.BlockSpaceToWorldSpace(target.x + _dir, 0).x;
	}

	/// <summary>
	/// Moves the camera onto the player over _time; creep and the off-screen check wait meanwhile.
	/// Runs on the caller, so it also finishes when this component is destroyed.
	/// </summary>
	public IEnumerator RecenterCamera(float _time)
	{
		Transform cam = transform;
		recentering = true;
		Vector3 from = cam.position;
		Vector3 to = centerOnTarget();
		to.z = from.z;
		for (float t = 0; t < _time; t += Time.deltaTime)
		{
			cam.position = Vector3.Lerp(from, to, t / _time);
			yield return null;
		}
		cam.position = to;
		recentering = false;
	}

	private Vector3 centerOnTarget()
	{
		TargetRow = PlayerBlock.PlayerToWorldSpace(0, target.y).y - GameplayCameraSettings.BlockSize;
		targetX = Block.BlockSpaceToWorldSpace(target.x, 0).x;
		return new Vector3(targetX, goalY, 0);
	}

	/// <summary>
	/// The player's row sits 3 rows below the centre at a 9:16 aspect, as in the portal sequence.
	/// </summary>
	private float goalY
	{
		get { return TargetRow + GameplayCameraSettings.BlockSize * (1.5f + 27f / 16f / Camera.main.aspect); }
	}

	private void LateUpdate()
	{
		if (recentering || target == null)
		{
			return;
		}

		bool playing = BGameStateManager.CurrentGameState == GameState.Gameplay;
		Transform player = target.TransformHandle;
		if (followTransform && player != null)
		{
			TargetRow = Mathf.Max(TargetRow, player.position.y - GameplayCameraSettings.BlockSize);
		}

		Vector3 pos = transform.position;
		float step = Mathf.Clamp01(lerpRate * Time.deltaTime);
		float y = Mathf.Lerp(pos.y, goalY, step);
		if (creep && playing)
		{
			y = Mathf.Max(y, pos.y + creepRowsPerSecond * GameplayCameraSettings.BlockSize * Time.deltaTime);
		}
		transform.position = new Vector3(Mathf.Lerp(pos.x, targetX, step), y, pos.z);

		if (playing && player != null && player.GetComponent<BInvulnerable>() == null &&
			WillPlayerBeOffScreen(player.position) && HandleTargetOffScreen != null)
		{
			HandleTargetOffScreen();
		}
	}
}
