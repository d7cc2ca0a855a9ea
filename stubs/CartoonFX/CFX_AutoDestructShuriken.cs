// Stand-in for the Cartoon FX plug-in (CFX_AutoDestructShuriken): when its particle effect is over (run for the
// ParticleSystem's duration, 1 s without one, and no longer alive), the object goes back into PoolHandle (the game's
// ObjectPool), or is destroyed when it has none. Built with the game (src/Game.csproj) since it names ObjectPool.
using UnityEngine;

public class CFX_AutoDestructShuriken : MonoBehaviour {
	public ObjectPool PoolHandle;
	float age;

	void OnEnable() { age = 0f; }

	void Update() {
		var ps = GetComponent<ParticleSystem>();
		age += Time.deltaTime;
		if (age < (ps != null ? ps.duration : 1f) || ps != null && ps.IsAlive(true)) return;
		if (PoolHandle != null) PoolHandle.Release(gameObject);
		else Destroy(gameObject);
	}
}
