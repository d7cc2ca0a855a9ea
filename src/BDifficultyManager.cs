using UnityEngine;

/// <summary>
/// Lives in the Gameplay scene, so every new game starts at the base tier; each portal taken moves
/// one tier up (the last tier repeats). Chances ramp from Start to End over the first RampRows rows
/// of a world.
/// </summary>
public class BDifficultyManager : MonoBehaviour
{
    public const float RampRows = 60f;

    public static BDifficultyManager Instance { get; private set; }

    /// <summary>
    /// The tiers, easiest first.
    /// </summary>
    static readonly Difficulty[] tiers =
    {
        new Difficulty
        {
            AllowedHazards = new Hazards { Spikes = true, SpikesDifficulty = 1f, TurretDifficulty = 1f, SlimeDifficulty = 1f, IncomingDifficulty = 1f },
            Generation = new GenerationValues { Forks = 5, MinSlope = .5f, MaxSlope = 1f, MinRowsBeforeFork = 4, MaxRowsBeforeFork = 6, MinAddHeight = 1, MaxAddHeight = 3 },
            ElevatorChance = new ChanceRange(.03f, .06f), HighRiskHighRewardChance = new ChanceRange(.1f, .25f),
            Crystal2Chance = new ChanceRange(0f, .08f), Crystal3Chance = new ChanceRange(0f, .03f),
            SpikeChance = new ChanceRange(.03f, .08f), TurretChance = new ChanceRange(0f, 0f), KeyMinY = 10
        },
        new Difficulty
        {
            AllowedHazards = new Hazards { Spikes = true, Turret = true, Slime = true, SpikesDifficulty = 1.1f, TurretDifficulty = 1f, SlimeDifficulty = 1f, IncomingDifficulty = 1f },
            Generation = new GenerationValues { Forks = 5, MinSlope = .5f, MaxSlope = 1f, MinRowsBeforeFork = 4, MaxRowsBeforeFork = 7, MinAddHeight = 1, MaxAddHeight = 3 },
            ElevatorChance = new ChanceRange(.04f, .08f), HighRiskHighRewardChance = new ChanceRange(.15f, .3f),
            Crystal2Chance = new ChanceRange(.05f, .12f), Crystal3Chance = new ChanceRange(.02f, .06f),
            SpikeChance = new ChanceRange(.05f, .1f), TurretChance = new ChanceRange(.02f, .05f), KeyMinY = 10
        },
        new Difficulty
        {
            AllowedHazards = new Hazards { Spikes = true, Turret = true, Slime = true, Incoming = true, SpikesDifficulty = 1.2f, TurretDifficulty = 1.1f, SlimeDifficulty = 1.1f, IncomingDifficulty = 1f },
            Generation = new GenerationValues { Forks = 6, MinSlope = .6f, MaxSlope = 1f, MinRowsBeforeFork = 5, MaxRowsBeforeFork = 8, MinAddHeight = 1, MaxAddHeight = 4 },
            ElevatorChance = new ChanceRange(.05f, .08f), HighRiskHighRewardChance = new ChanceRange(.2f, .35f),
            Crystal2Chance = new ChanceRange(.08f, .15f), Crystal3Chance = new ChanceRange(.04f, .08f),
            SpikeChance = new ChanceRange(.06f, .12f), TurretChance = new ChanceRange(.03f, .06f), KeyMinY = 10
        },
        new Difficulty
        {
            AllowedHazards = new Hazards { Spikes = true, Turret = true, Slime = true, Incoming = true, SpikesDifficulty = 1.35f, TurretDifficulty = 1.25f, SlimeDifficulty = 1.2f, IncomingDifficulty = 1.2f },
            Generation = new GenerationValues { Forks = 6, MinSlope = .7f, MaxSlope = 1f, MinRowsBeforeFork = 5, MaxRowsBeforeFork = 8, MinAddHeight = 2, MaxAddHeight = 4 },
            ElevatorChance = new ChanceRange(.05f, .1f), HighRiskHighRewardChance = new ChanceRange(.25f, .4f),
            Crystal2Chance = new ChanceRange(.1f, .2f), Crystal3Chance = new ChanceRange(.05f, .1f),
            SpikeChance = new ChanceRange(.08f, .14f), TurretChance = new ChanceRange(.04f, .08f), KeyMinY = 10
        }
    };

    private int tier;

    public Difficulty CurrentDifficulty { get { return tiers[tier]; } }

    void Awake()
    {
        Instance = this;
        UpdateMicroValues(0);
    }

    void OnDestroy()
    {
        if (Instance == this)
            Instance = null;
    }

    /// <summary>
    /// The range's value at a height (rows above the world's base row).
    /// </summary>
    public float GetLerpedValue(ChanceRange _range, uint _height)
    {
        return Mathf.Lerp(_range.Start, _range.End, _height / RampRows);
    }

    /// <summary>
    /// Sets the spawn chances that the generator reads for a block at this height.
    /// </summary>
    public void UpdateMicroValues(uint _height)
    {
        Difficulty d = CurrentDifficulty;
        GeneratorValues.ElevatorSpawnChance = GetLerpedValue(d.ElevatorChance, _height);
        GeneratorValues.HRHRChance = GetLerpedValue(d.HighRiskHighRewardChance, _height);
        GeneratorValues.Crystal2SpawnChance = GetLerpedValue(d.Crystal2Chance, _height);
        GeneratorValues.Crystal3SpawnChance = GetLerpedValue(d.Crystal3Chance, _height);
        GeneratorValues.SpikeSpawnChance = GetLerpedValue(d.SpikeChance, _height);
        GeneratorValues.TurretSpawnChance = GetLerpedValue(d.TurretChance, _height);
    }

    public void IncreaseBaseDifficulty()
    {
        tier = Mathf.Min(tier + 1, tiers.Length - 1);
    }

    public class Difficulty
    {
        public Hazards AllowedHazards;
        public GenerationValues Generation;
        public ChanceRange ElevatorChance;
        public ChanceRange HighRiskHighRewardChance;
        public ChanceRange Crystal2Chance;
        public ChanceRange Crystal3Chance;
        public ChanceRange SpikeChance;
        public ChanceRange TurretChance;
        /// <summary>
        /// Keys appear only more than this many rows above the world's zero point.
        /// </summary>
        public uint KeyMinY;
    }

    /// <summary>
    /// Which hazards may appear; each difficulty divides its hazard's timings (greater is faster).
    /// </summary>
    public class Hazards
    {
        public bool Spikes, Turret, Slime, Incoming;
        public float SpikesDifficulty, TurretDifficulty, SlimeDifficulty, IncomingDifficulty;
    }

    /// <summary>
    /// Fork levels of the chunk tree, a chunk's slope (rows per column) and rows, and the
    /// breakable rows stacked under each top. A move climbs one row at most, so slopes above 1
    /// outrun the player.
    /// </summary>
    public class GenerationValues
    {
        public int Forks;
        public float MinSlope, MaxSlope;
        public int MinRowsBeforeFork, MaxRowsBeforeFork;
        public int MinAddHeight, MaxAddHeight;
    }

    public struct ChanceRange
    {
        public readonly float Start;
        public readonly float End;

        public ChanceRange(float _start, float _end)
        {
            Start = _start;
            End = _end;
        }
    }
}
