/*
 * Test harness for PfxPoolManager. It forces the Space environment, fills the prefab cache and
 * then the effect pool. Each frame it spawns a break, crate or crystal effect when the matching
 * inspector bool is ticked, and clears the bool so one tick gives one spawn.
 */
using UnityEngine;
using System.Collections;

public class BPfxSpawner : MonoBehaviour 
{
    public bool SpawnBreak;
	public bool SpawnCrate;
    public bool SpawnCrystal;

	#region UnityMessages
	IEnumerator Start () 
    {
        EnvironmentManager.CurrentEnvironment = GameEnvironment.Space;
        // The cache fill is awaited before the pool is filled, but Update already runs during this
        // wait.
        yield return StartCoroutine(PrefabCache.FillCache());
        PfxPoolManager.FillPoolForCurrent();
    }

    void Update()
    {
        if (SpawnBreak)
        {
            SpawnBreak = false;
            PfxPoolManager.GetBreakPfx();
        }

		if (SpawnCrate)
		{
			SpawnCrate = false;
			PfxPoolManager.GetCratePfx();
		}

        if (SpawnCrystal)
        {
            SpawnCrystal = false;
            PfxPoolManager.GetCrystalPfx();
        }
    }
	#endregion
}
