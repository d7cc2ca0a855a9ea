using UnityEngine;

/// <summary>
/// Leads from a block's visual back to its block.
/// </summary>
public class BReverseLookUp : MonoBehaviour
{
	public Block BlockRef;
}
