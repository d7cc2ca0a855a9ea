using UnityEngine;
using System.Collections;
using System;

/// <summary>
/// Script attached to a prefab that is visualized in gameplay when a player pops a <see cref="CrateBlock"/>. When broken
/// randomly chooses x coins from 1 to 4 coin prefabs and moves them away from the crate at a random location around
/// it. Once at their targetted locations they quickly bubble their way to the coin HUD. Finally at the hud location they
/// disappear and the players coin count is incremented accordingly.
/// </summary>
[Obsolete("This older version is no longer being used. See SBlockBreakMech coinsFromCrate implementation for new version.")]
public class BCoinsFromCrates : MonoBehaviour {

	/// <summary>
	/// The cached prefab used to visualize coin motion.
	/// </summary>
	private static GameObject prefab;
	/// <summary>
	/// The cached hud transform used to target which direction the coins fly when bubbling up.
	/// </summary>
	private static GameObject coinHud;
	/// <summary>
	/// Reference to the coin sound effect played as each coin gets to the hud.
	/// </summary>
	private static AudioClip coinSound;

	public static ObjectPool Pool {
		get;
		private set;
	}
	/// <summary>
	/// Pooled coins take the scale of the object they are acquired against.
	/// </summary>
	private static void init(GameObject _instance, GameObject _mimic) {
		_instance.transform.localScale = _mimic.transform.localScale;
	}

	public static void LoadResources() {
		// The prefab and pool are created once and shared by all instances; LoadResources must run
		// before any Start here.
		if (Pool == null) {
			prefab = Resources.Load<GameObject>("Prefabs/Pickups/Coin_Static");
			Pool = new ObjectPool(() => UnityEngine.Object.Instantiate(prefab), init);
		} 
	}

	/// <summary>
	/// Determines how much motion delay each bubbled coin has in comparison to the previous.
	/// </summary>
	private const float staggerDelayIncrement = .03f;
	/// <summary>
	/// The low end of the coin potential. Should always create this amount of coins no matter what. 
	/// </summary>
	private const int lowCoinPotential = 1;
	/// <summary>
	/// The high end of the coin potential. Should never create more than this amount of coins during visualization.
	/// </summary>
	private const int highCoinPotential = 5;


	/// <summary>
	/// How much we're currently delaying the next coins motion. Makes sure that the coins don't all come up at the same time.
	/// </summary>
	private float staggerDelay = .3f;

	//Creates between 1-4 coins, sets each of their default states, animates the coins popping out when started, tells it to send to hud
	//kills the GameObject this script is attched to after the motions complete
	private void Start () {
		// The HUD and sound are looked up once and cached statically across instances.
		if (!coinHud) {
			coinHud = GameObject.FindGameObjectWithTag("CoinHUD");
		}
		if (!coinSound) {
			coinSound = Resources.Load<AudioClip>("Audio/sfx_coinpickup");
		}
		//Generate random amount of coins to create
		float numToCreate = UnityEngine.Random.Range(lowCoinPotential, highCoinPotential);
		//Create and setup each coin
		for (int i = 0; i < numToCreate; i++) {
			var coin = Pool.Acquire(prefab);
			coin.transform.position = transform.position;
			//Let the prefab be a child of the parent, which conveneiently destory both of them when the coin collection is finished
			coin.transform.parent = transform;
			//Animate the initial pop of the coin, which is scaling it from 0 to full size, then move it to a random location near the same position
			//This way we are moving it relative based on the crates original position
			StartCoroutine(animateCoin(coin));
			// The shared delay grows per coin, but coroutines read it after their first yield, so
			// all coins see the final value; e.g. 4 coins wait 0.42 s.
			staggerDelay += staggerDelayIncrement;
		}
		//Always need to kill object after the 3 second time out is finished, safeguard incase coint operation gets cut off or something
		Destroy(gameObject, 3f);
		
	}
	//Go through and animate the coins
	private System.Collections.IEnumerator animateCoin(GameObject _coin) {
		iTween.ScaleFrom(_coin, iTween.Hash("scale", Vector3.zero, "time", .3f, "easetype", iTween.EaseType.easeOutBack));
		// Each coin scatters up to 175 units in x and y from the crate.
		Vector3 newPos = _coin.transform.position + new Vector3(UnityEngine.Random.Range(-175, 175), UnityEngine.Random.Range(-175, 175), 0);
		iTween.MoveTo(_coin, iTween.Hash("position", newPos, "time", .3f, "easetype", iTween.EaseType.easeOutBack));
		yield return new WaitForSeconds(staggerDelay);
		iTween.ScaleTo(_coin, iTween.Hash("scale", new Vector3(.8f, .8f, .8f), "time", .5f, "easetype", iTween.EaseType.easeInQuad));
		StartCoroutine(moveCoinToHUD(_coin));
		// Waits just past the 0.5 s HUD flight so the count and release happen after arrival.
		yield return new WaitForSeconds(.51f);
		Player.CoinCount++;

		Pool.Release(_coin);

		BAudioManager.Instance.CreateAndPlayAudio(coinSound, false, 0.5f, AudioType.Sfx);
	}

	//Moves each of the coins to the hud prefab using eased in quad from initial position and coins current bubble lerp amoung based on timer
	private IEnumerator moveCoinToHUD(GameObject _coin) {
		float timer = 0f;
		Vector3 originalPos = _coin.transform.position;
		while(timer <= .5f) {
			// The HUD position is treated as screen coordinates and converted each frame, so the
			// target follows camera movement.
			Vector3 newPos = easeInQuad(originalPos, Camera.main.ScreenToWorldPoint(coinHud.transform.position), timer / .5f);
			_coin.transform.position = new Vector3(newPos.x, newPos.y, _coin.transform.position.z);
			timer += Time.deltaTime;
			yield return null;
		}
	}

	//Simple easein quad lerp function
	private Vector3 easeInQuad(Vector3 start, Vector3 end, float value) {
		// Quadratic ease in: at half time the coin has covered a quarter of the way.
		end -= start;
		return end * value * value + start;
	}

}
