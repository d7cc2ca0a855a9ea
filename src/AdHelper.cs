/*
 * Hides the scene while an ad plays and brings it back afterwards. DisableRendering records the
 * active, enabled renderers, canvases, coin pickups and light blinkers in static arrays and
 * switches them off. EnableRendering switches those same objects back on and clears the arrays.
 * The two calls must come in pairs, disable then enable, for the recorded set to be restored.
 */
using System.Linq;
using UnityEngine;

public static class AdHelper 
{
	private static Renderer[] AllRenderers;
	private static Canvas[] AllCanvas;
	private static BCoinPickup[] AllCoins;
	private static BLightsBlinker[] AllLights;
	
	public static void DisableRendering()
	{
		// Only objects active and enabled at this moment are captured; anything spawned during the ad,
		// or hidden before it, is not touched by EnableRendering.
		AllRenderers = GameObject.FindObjectsOfType<Renderer>().Where(c => c.enabled).ToArray();
		AllCanvas = GameObject.FindObjectsOfType<Canvas>().Where(c => c.enabled).ToArray();
		AllCoins = GameObject.FindObjectsOfType<BCoinPickup>().Where(c => c.enabled).ToArray();
		AllLights = GameObject.FindObjectsOfType<BLightsBlinker>().Where(c => c.enabled).ToArray();
		for (int i = 0; i < AllRenderers.Length; i++)
		{
			AllRenderers[i].enabled = false;
		}
		for (int i = 0; i < AllCanvas.Length; i++)
		{
			AllCanvas[i].enabled = false;
		}
		for (int i = 0; i < AllCoins.Length; i++)
		{
			AllCoins[i].enabled = false;
		}
		for (int i = 0; i < AllLights.Length; i++)
		{
			AllLights[i].enabled = false;
		}

	}

	public static void EnableRendering()
	{
		// If DisableRendering has not run, or the set was already restored, the arrays are null
		// and nothing happens.
		if (AllRenderers == null)
			return;

		for (int i = 0; i < AllRenderers.Length; i++)
		{
			// Objects destroyed while the ad ran compare equal to null under Unity's equality, so
			// they are skipped.
			if (AllRenderers[i] != null)
				AllRenderers[i].enabled = true;
		}
		for (int i = 0; i < AllCanvas.Length; i++)
		{
			if (AllCanvas[i] != null)
				AllCanvas[i].enabled = true;
		}
		for (int i = 0; i < AllCoins.Length; i++)
		{
			if (AllCoins[i] != null)
				AllCoins[i].enabled = true;
		}
		for (int i = 0; i < AllLights.Length; i++)
		{
			if (AllLights[i] != null)
				AllLights[i].enabled = true;
		}

		// Clearing the arrays makes a second EnableRendering call do nothing.
		AllRenderers = null;
		AllCanvas = null;
		AllCoins = null;
		AllLights = null;

	}

}
