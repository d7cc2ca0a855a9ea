using UnityEngine;

/// <summary>
/// Key or coin visual: bobs in place and is collected when the player touches it. The block
/// leaves the world through the BReverseLookUp on the same object; coins carry a BCoinPickup.
/// </summary>
public class BPickup : MonoBehaviour
{
	private const float bobHeight = 12f;
	private const float bobSpeed = 4f;

	private static GameObject coinPrefab;

	/// <summary>
	/// Pool of coin visuals; null until LoadResources has run.
	/// </summary>
	public static ObjectPool Pool { get; private set; }

	public AudioClip PickupSound;

	private bool bobbing;
	private float bobOffset;

	/// <summary>
	/// The null check makes repeated calls load once.
	/// </summary>
	public static void LoadResources()
	{
		if (Pool == null)
		{
			coinPrefab = Resources.Load<GameObject>("Prefabs/Pickups/Coin_Static");
			Pool = new ObjectPool(() => Instantiate(coinPrefab), Block.initBlock);
		}
	}

	public void StopBobAnimation()
	{
		bobbing = false;
		transform.position -= Vector3.up * bobOffset;
		bobOffset = 0;
	}

	public void StartBobAnimation()
	{
		bobbing = true;
	}

	private void OnEnable()
	{
		StartBobAnimation();
	}

	private void OnDisable()
	{
		StopBobAnimation();
	}

	private void Update()
	{
		if (bobbing)
		{
			float offset = Mathf.Sin(Time.time * bobSpeed) * bobHeight;
			transform.position += Vector3.up * (offset - bobOffset);
			bobOffset = offset;
		}
	}

	/// <summary>
	/// The player has usually taken the block's cell by the time it touches the pickup, so the
	/// visual is released here when the world no longer holds the block at its cell.
	/// </summary>
	private void OnTriggerEnter2D(Collider2D _other)
	{
		BReverseLookUp look = GetComponent<BReverseLookUp>();
		if (!_other.CompareTag("Player") || look == null || !World.Instance.AllBlocksSet.Remove(look.BlockRef))
		{
			return;
		}

		if (GetComponent<BCoinPickup>() != null)
		{
			Player.CoinCount++;
		}
		else
		{
			Player.KeyCount++;
		}

		if (PickupSound != null)
		{
			BAudioManager.Instance.CreateAndPlayAudio(PickupSound, false, 0.5f, AudioType.Sfx);
		}

		if (!World.Instance.RemoveBlock(look.BlockRef) && !look.BlockRef.ReleaseInPool())
		{
			Destroy(gameObject);
		}
	}
}
