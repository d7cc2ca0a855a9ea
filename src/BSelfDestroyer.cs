using UnityEngine;

/// <summary>
/// Target for iTween's oncomplete "DestroySelf".
/// </summary>
public class BSelfDestroyer : MonoBehaviour
{
	public void DestroySelf()
	{
		Destroy(gameObject);
	}
}
