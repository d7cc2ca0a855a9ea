/*
 * Loads the prefabs and audio clips for the environment in EnvironmentManager.CurrentEnvironment
 * from Resources and keeps them in static fields for the rest of the game to read. FillCache is a
 * coroutine that drops the previous PrefabChunk, starts a new one and fills it in groups, yielding
 * a frame between groups. LoadAudio is separate and swaps the three clips on its own. Both build
 * every asset path by inserting the environment value's name into a fixed folder layout.
 * PrefabChunk also picks random block variants.
 */
using System;
using System.Collections;
using UnityEngine;

public static class PrefabCache {

    /// <summary>
    /// Set to a fresh, empty chunk at the start of FillCache and filled field by field while the
    /// coroutine runs, so readers may see a partly filled chunk; null after ClearCache.
    /// </summary>
    public static PrefabChunk CurrentCache;

    private static AudioClip _currentSong;
    public static AudioClip CurrentSong {
        get { return _currentSong; }
        private set { _currentSong = value; }
    }

    private static AudioClip _currentIntro;
    public static AudioClip CurrentIntro {
        get { return _currentIntro; }
        private set { _currentIntro = value; }
    }

    private static AudioClip _currentAmbience;
    public static AudioClip CurrentAmbience {
        get { return _currentAmbience; }
        private set { _currentAmbience = value; }
    }

    /// <summary>
    /// Unloads each clip still held before loading the next one, so only one environment's audio
    /// stays resident; a missing asset makes Resources.Load return null, which the next call skips
    /// unloading.
    /// </summary>
    public static void LoadAudio() {
        if (CurrentSong != null) Resources.UnloadAsset(CurrentSong);
        if (CurrentIntro != null) Resources.UnloadAsset(CurrentIntro);
        if (CurrentAmbience != null) Resources.UnloadAsset(CurrentAmbience);

        GameEnvironment _environment = EnvironmentManager.CurrentEnvironment;
        // The enum value is converted to its name, so an environment of GameEnvironment.Secret
        // loads "Audio/Secret/music_gameplay".
        CurrentSong = Resources.Load<AudioClip>("Audio/" + _environment + "/music_gameplay");
        CurrentIntro = Resources.Load<AudioClip>("Audio/" + _environment + "/music_gameplay_intro");
        CurrentAmbience = Resources.Load<AudioClip>("Audio/" + _environment + "/ambience");
    }

	/// <summary>
	/// Must be driven as a coroutine, for example with StartCoroutine, or iterated; each yield
	/// return null waits one frame so the loads are spread over several frames rather than stalling
	/// a single one.
	/// </summary>
	public static IEnumerator FillCache() {
        // Dropping the old chunk first lets Resources.UnloadUnusedAssets free the previous
        // environment's prefabs before the new ones load.
        ClearCache();
		CurrentCache = new PrefabChunk();

        CurrentCache.Crate1 = Resources.Load<GameObject>("Prefabs/Environments/" + EnvironmentManager.CurrentEnvironment + "/Crate_01");
        CurrentCache.Crate2 = Resources.Load<GameObject>("Prefabs/Environments/" + EnvironmentManager.CurrentEnvironment + "/Crate_02");
        yield return null;

        // The Secret environment loads no crystals, so Crystal2Hit and Crystal3Hit stay null
        // there.
        if (EnvironmentManager.CurrentEnvironment != GameEnvironment.Secret) {
            CurrentCache.Crystal2Hit = Resources.Load<GameObject>("Prefabs/Environments/" + EnvironmentManager.CurrentEnvironment + "/Crystal_2Hit");
            CurrentCache.Crystal3Hit = Resources.Load<GameObject>("Prefabs/Environments/" + EnvironmentManager.CurrentEnvironment + "/Crystal_3Hit");
            yield return null;
        }

        CurrentCache.ElevatorIdle = Resources.Load<GameObject>("Prefabs/Environments/" + EnvironmentManager.CurrentEnvironment + "/Elevator_Idle");
        CurrentCache.ElevatorBase = Resources.Load<GameObject>("Prefabs/Environments/" + EnvironmentManager.CurrentEnvironment + "/Elevator_MovingBase");
        CurrentCache.ElevatorTop = Resources.Load<GameObject>("Prefabs/Environments/" + EnvironmentManager.CurrentEnvironment + "/Elevator_MovingTop");        
        CurrentCache.ElevatorMid = Resources.Load<GameObject>("Prefabs/Environments/" + EnvironmentManager.CurrentEnvironment + "/Elevator_MovingMid");
        yield return null;

        CurrentCache.Floating = Resources.Load<GameObject>("Prefabs/Environments/" + EnvironmentManager.CurrentEnvironment + "/FloatingBlock");
        CurrentCache.Normal1 = Resources.Load<GameObject>("Prefabs/Environments/" + EnvironmentManager.CurrentEnvironment + "/NormalBlock_01");
        CurrentCache.Normal2 = Resources.Load<GameObject>("Prefabs/Environments/" + EnvironmentManager.CurrentEnvironment + "/NormalBlock_02");
        CurrentCache.Normal3 = Resources.Load<GameObject>("Prefabs/Environments/" + EnvironmentManager.CurrentEnvironment + "/NormalBlock_03");
        CurrentCache.Normal4 = Resources.Load<GameObject>("Prefabs/Environments/" + EnvironmentManager.CurrentEnvironment + "/NormalBlock_04");
        CurrentCache.Normal5 = Resources.Load<GameObject>("Prefabs/Environments/" + EnvironmentManager.CurrentEnvironment + "/NormalBlock_05");
        CurrentCache.Normal6 = Resources.Load<GameObject>("Prefabs/Environments/" + EnvironmentManager.CurrentEnvironment + "/NormalBlock_06");
        yield return null;
        CurrentCache.Top1 = Resources.Load<GameObject>("Prefabs/Environments/" + EnvironmentManager.CurrentEnvironment + "/TopBlock_01");
        CurrentCache.Top2 = Resources.Load<GameObject>("Prefabs/Environments/" + EnvironmentManager.CurrentEnvironment + "/TopBlock_02");
        CurrentCache.Top3 = Resources.Load<GameObject>("Prefabs/Environments/" + EnvironmentManager.CurrentEnvironment + "/TopBlock_03");
        yield return null;

        // Hazards come from Prefabs/Hazards instead of Prefabs/Environments and are skipped for
        // Secret, leaving Spike, Turret, Train and Slime null.
        if (EnvironmentManager.CurrentEnvironment != GameEnvironment.Secret) {
            CurrentCache.Spike = Resources.Load<GameObject>("Prefabs/Hazards/" + EnvironmentManager.CurrentEnvironment + "/Spikes");
            CurrentCache.Turret = Resources.Load<GameObject>("Prefabs/Hazards/" + EnvironmentManager.CurrentEnvironment + "/Turret");
            CurrentCache.Train = Resources.Load<GameObject>("Prefabs/Hazards/" + EnvironmentManager.CurrentEnvironment + "/ProjectileTrain");
            CurrentCache.Slime = Resources.Load<GameObject>("Prefabs/Hazards/" + EnvironmentManager.CurrentEnvironment + "/Projectile");
            yield return null;
        }

        // No yield follows this last group; the enumerator ends right after these effect loads.
        CurrentCache.CratePfx = Resources.Load<GameObject>("Prefabs/Effects/Environments/" + EnvironmentManager.CurrentEnvironment + "/CrateBreakPfx");
        CurrentCache.CrystalPfx = Resources.Load<GameObject>("Prefabs/Effects/Environments/" + EnvironmentManager.CurrentEnvironment + "/CrystalHitPfx");
        CurrentCache.BreakPfx = Resources.Load<GameObject>("Prefabs/Effects/Environments/" + EnvironmentManager.CurrentEnvironment + "/BlockBreakPfx");
    }

    /// <summary>
    /// Nulls the shared chunk so its prefabs are no longer referenced here, asks Unity to unload
    /// assets nothing references, then forces a garbage collection.
    /// </summary>
    public static void ClearCache() {
        CurrentCache = null;
        Resources.UnloadUnusedAssets();
        GC.Collect();
    }

    /// <summary>
    /// Holds one environment's prefabs; any field whose asset was skipped or not found is null.
    /// </summary>
    public class PrefabChunk {
        public GameObject Crate1;
        public GameObject Crate2;

        public GameObject Crystal2Hit;
        public GameObject Crystal3Hit;

        public GameObject ElevatorIdle;
        public GameObject ElevatorBase;
        public GameObject ElevatorMid;
        public GameObject ElevatorTop;

        public GameObject Floating;
        public GameObject Normal1;
        public GameObject Normal2;
        public GameObject Normal3;
        public GameObject Normal4;
        public GameObject Normal5;
        public GameObject Normal6;
        public GameObject Top1;
        public GameObject Top2;
        public GameObject Top3;

        public GameObject Spike;
        public GameObject Turret;
        public GameObject Train;
        public GameObject Slime;

        public GameObject CratePfx;
        public GameObject CrystalPfx;
        public GameObject BreakPfx;

        /// <summary>
        /// Random.Range with ints excludes its upper bound, so _max + 1 makes the range inclusive:
        /// defaults give 1 to 6, and _min 2 with _max 4 picks 2, 3 or 4. Any id outside 1 to 6
        /// throws, and the chosen field may be null.
        /// </summary>
        public GameObject RandomNormal(int _min = 1, int _max = 6) {
            int _id = UnityEngine.Random.Range(_min, _max + 1);

            switch (_id) {
                case 1:
                    return Normal1;
                case 2:
                    return Normal2;
                case 3:
                    return Normal3;
                case 4:
                    return Normal4;
                case 5:
                    return Normal5;
                case 6:
                    return Normal6;
                default:
                    throw new IndexOutOfRangeException("No normal block ending in " + _id);
            }
        }

        /// <summary>
        /// Same inclusive pick as RandomNormal over the three top blocks: defaults give 1 to 3, and
        /// ids outside that throw IndexOutOfRangeException.
        /// </summary>
        public GameObject RandomTop(int _min = 1, int _max = 3) {
            int _id = UnityEngine.Random.Range(_min, _max + 1);

            switch (_id) {
                case 1:
                    return Top1;
                case 2:
                    return Top2;
                case 3:
                    return Top3;
                default:
                    throw new IndexOutOfRangeException("No top block ending in " + _id);
            }
        }
    }
}
