/*
 * Keeps pools of particle-effect objects for block breaks, crates and crystals, plus a separate
 * crate pool used while World.InSpecial is true. The Fill methods create each pool on first use
 * and then top it up; each pool's factory instantiates the matching prefab from
 * PrefabCache.CurrentCache. A Fill method must run before the matching Get method, because the Get
 * methods read the static pool fields. Each Get method acquires an instance and passes the pool to
 * the effect's fade-out or auto-destruct component through PoolHandle.
 */
using UnityEngine;

public class PfxPoolManager {
  static ObjectPool currentBreakPool;
  static ObjectPool currentCratePool;
  static ObjectPool currentCrystalPool;
  static ObjectPool specialCratePool;
  /// <summary>
  /// Given to the pools as their setup callback: it restarts the Poof animation and copies the
  /// sprite color of _mimic onto the instance.
  /// </summary>
  static void init(GameObject _instance, GameObject _mimic) {
    tk2dSpriteAnimator animator = _instance.GetComponent<tk2dSpriteAnimator>();

    animator.Play("Poof");

    _instance.GetComponent<tk2dSprite>().color = _mimic.GetComponent<tk2dSprite>().color;
  }

  public static void FillPoolForCurrent() {
		if (currentBreakPool == null) {
			// The factory reads PrefabCache.CurrentCache each time it runs, not once when the pool
			// is created.
			currentBreakPool = new ObjectPool(() => { return MonoBehaviour.Instantiate(PrefabCache.CurrentCache.BreakPfx); }, init);
		}

		if (currentCratePool == null) {
			currentCratePool = new ObjectPool(() => { return MonoBehaviour.Instantiate(PrefabCache.CurrentCache.CratePfx); }, init);
		}

		if (currentCrystalPool == null) {
			// The crystal pool has no setup callback, so its instances are acquired without a Poof
			// restart or a color copy.
			currentCrystalPool = new ObjectPool(() => { return MonoBehaviour.Instantiate(PrefabCache.CurrentCache.CrystalPfx); }, null);
		}

    currentBreakPool.Fill(5);
    currentCratePool.Fill(5);
    currentCrystalPool.Fill(5);
  }

  public static void FillPoolForSpcial() {
    if (specialCratePool == null) {
      specialCratePool = new ObjectPool(() => { return MonoBehaviour.Instantiate(PrefabCache.CurrentCache.CratePfx); }, init);
    }

    specialCratePool.Fill(6);
  }
  
  static GameObject getAnimPlusAutoFadePfx(ObjectPool _pool, GameObject _mimic) {
    GameObject instance = _pool.Acquire(_mimic);
    BFadeOutOverAnim fadeOut = instance.GetComponent<BFadeOutOverAnim>();
    fadeOut.PoolHandle = _pool;

    return instance;
  }
  
  public static GameObject GetBreakPfx() {
    return getAnimPlusAutoFadePfx(currentBreakPool, PrefabCache.CurrentCache.BreakPfx);
  }

  public static GameObject GetCratePfx() {
    // While World.InSpecial is true, this draws from specialCratePool, so FillPoolForSpcial must
    // have run first.
    return getAnimPlusAutoFadePfx(World.InSpecial ? specialCratePool : currentCratePool, PrefabCache.CurrentCache.CratePfx);
  }

  static GameObject getAutoDisablePfx(ObjectPool _pool) {
    GameObject instance = currentCrystalPool.Acquire(null);
    CFX_AutoDestructShuriken autoDestructShuriken = instance.GetComponent<CFX_AutoDestructShuriken>();
    autoDestructShuriken.PoolHandle = _pool;

    return instance;
  }

  public static GameObject GetCrystalPfx() {
    return getAutoDisablePfx(currentCrystalPool);
  }
  
  /// <summary>
  /// Reports 0 before FillPoolForCurrent has created the break pool.
  /// </summary>
  public static int BreakPoolCount { get { return currentBreakPool == null ? 0 : currentBreakPool.Count; } }
}
