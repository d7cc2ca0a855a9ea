/*
 * Builds the level's blocks. CreateCurrentEnvironment first lays a small stepped mound at the
 * bottom, or, when GenerateTutorial is set, a fixed tutorial layout above that mound. It then
 * grows a binary tree of Chunk segments upward from an origin chunk, and each fork sends one
 * sloped line of block columns left and one right. Each child chunk becomes block columns along a
 * Bresenham line, either through the regular type pickers or, by a chance that scales with
 * difficulty, as a high-risk-high-reward chunk with a reward at its far end. A nested coroutine
 * then sweeps the result in 20-row bands to strip blocks stacked on walkable tops and to scatter
 * keys, doors and coins, turns elevators with nothing high enough above them back into walkable
 * blocks, and puts portals on column tops. SemanticZeroPoint is shared static state: the base row
 * is SemanticZeroPoint + OriginYOffset, and the tutorial path moves it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Random = UnityEngine.Random;

public class ChunkGenerator
{
    /// <summary>
    /// When true, CreateCurrentEnvironment builds the tutorial and moves the base up past it. When
    /// false, it instead fills the columns beside the origin upward until each meets a block.
    /// </summary>
    public static bool GenerateTutorial = true;

    /// <summary>
    /// Row the mound starts from. Every base-row test in the class adds OriginYOffset to it. Only
    /// this class can read it through the property.
    /// </summary>
    private static uint semanticZeroPoint;
    public static uint SemanticZeroPoint
    {
        private get { return semanticZeroPoint; }
        set
        {
            semanticZeroPoint = value;
        }
    }
    /// <summary>
    /// Rows from SemanticZeroPoint up to the base row, so the starting mound is OriginYOffset + 1 =
    /// 4 rows tall.
    /// </summary>
    public const uint OriginYOffset = 3;

    /// <summary>
    /// Every chunk in the current tree, including the origin. Chunk equality compares only Start
    /// and End, so a chunk with the same endpoints as a stored one is not stored again.
    /// </summary>
    public readonly ICollection<Chunk> Chunks; 
    public ChunkGenerator()
    {
        Chunks = new HashSet<Chunk>();
        // Random.seed is global to Unity, so this reseed affects every later Random call, not only
        // generation. The value is logged.
        Random.seed = Environment.TickCount;
        Debug.Log(Random.seed);
    }

    /// <summary>
    /// Coroutine that builds the whole level into _world. _levels is the number of fork generations
    /// added below the origin's first fork. It waits for the interactables pass to finish before
    /// filling columns and converting floating blocks, so those steps see the cleaned world.
    /// </summary>
    public IEnumerator CreateCurrentEnvironment(World _world, int _levels)
    {
        HashSet<Block> blocks = new HashSet<Block>();
        uint upperBaseY = SemanticZeroPoint + OriginYOffset;
        int maxX = 0;
        // Four rows that widen by one block per side per row. With SemanticZeroPoint 0, row 0 is x
        // 0, row 1 is -1..1 and row 3 is -3..3, and maxX ends at 4.
        for (uint y = SemanticZeroPoint; y <= upperBaseY; y++)
        {
            for (int x = -maxX; x <= maxX; x++)
            {
                Block toAdd = null;
                // Only the centre of the top row is walkable. Every other mound cell is a one-hit
                // breakable.
                if (y == upperBaseY && x == 0)
                {
                    toAdd = new TraversableBlock(x, y);
                }
                else
                {
                    toAdd = new BreakableBlock(x, y, 1);
                }

                if (blocks.Add(toAdd))
                {
                    _world.AddBlock(toAdd);
                }
            }
            maxX++;
        }

        if (GenerateTutorial)
        {
            // The tutorial returns the row to build from. Storing it in SemanticZeroPoint also
            // moves the base row, so the cleaning and interactable passes act only above the
            // tutorial.
            SemanticZeroPoint = upperBaseY = createTutorialChunk(_world);
            // With the tutorial this is row 17, which is six rows above the tutorial elevator at
            // 11. That is the first row the elevator check looks at (11 + 1 +
            // MinElevatorTravelDistance 5), so the tutorial elevator is kept.
            _world.AddBlock(new TraversableBlock(0, upperBaseY));
        }

        // Zero-length origin on the base row at x 0. It is never turned into blocks itself and
        // only anchors the first fork.
        Chunk origin = new Chunk(0, (int) upperBaseY, 0, (int) upperBaseY);
        Chunks.Add(origin);
        // The first fork gives the origin two children, and _levels more generations follow. With
        // _levels 2 the tree gains 2, 4 and 8 chunks, 14 besides the origin.
        createForkInTheWorldAt(origin, _world);
        fillRecursiveLeftRight(origin, _world, _levels);

        // Yielding on the coroutine started through BCoroutine.Instance suspends this one until
        // cleaning, elevator checks and portal placement are done.
        yield return BCoroutine.Instance.StartCoroutine(cleanAndAddInteractables(_world));

        if (!GenerateTutorial)
        {
            // With maxX at 4, this covers columns -3..3 except the centre. Each gets one-hit
            // breakables stacked from just above the base row up to the first existing block, so
            // the mound's sides join the chunks above.
            for (int x = 1 - maxX; x < maxX; x++)
            {
                if (x == 0) continue;

                for (uint y = upperBaseY+ 1;!_world.Exists(x, y); y++)
                {
                    _world.AddBlock(new BreakableBlock(x, y, 1));
                }
            }
        }

        // Walkable blocks with an empty cell below and an open side become FloatingBlocks in the
        // same chunk. The replacements are gathered first and added after the loop, so
        // AllBlocksSet is not changed while it is being enumerated.
        LinkedList<Block> toConvert = new LinkedList<Block>();
        foreach (Block curBlock in _world.AllBlocksSet)
        {
            // Skips any block that has something directly under it.
            if (!(_world.Blocks.ContainsKey(curBlock.x) &&
                  !_world.Blocks[curBlock.x].ContainsKey(curBlock.y - 1)))
            {
                continue;
            }

            if (!curBlock.isBase<TraversableBlock>()) continue;
            // A side counts as open only when that column exists but has no block in this row. A
            // side with no column at all does not qualify.
            if ((_world.Blocks.ContainsKey(curBlock.x + 1) &&
                 !_world.Blocks[curBlock.x + 1].ContainsKey(curBlock.y)) ||
                (_world.Blocks.ContainsKey(curBlock.x - 1) &&
                 !_world.Blocks[curBlock.x - 1].ContainsKey(curBlock.y)))
            {
                toConvert.AddLast(new FloatingBlock(curBlock.x, curBlock.y) {ChunkHandle = curBlock.ChunkHandle});
            }
        }

        LinkedListNode<Block> cur = toConvert.First;
        while (cur != null)
        {
            _world.AddBlock(cur.Value);
            cur = cur.Next;
        }
    }

    /// <summary>
    /// Band after band, every block is re-sorted by y, because the previous band's cleaning removed
    /// some. A frame is yielded before and after each band, which spreads the work over several
    /// frames.
    /// </summary>
    private static IEnumerator cleanAndAddInteractables(World _world)
    {
        World world = World.Instance;
        // Highest occupied row, taken once before any removal. The elevator search below also
        // stops at it.
        uint maxY = _world.AllBlocksSet.Max(bl => bl.y);
        uint baseY = SemanticZeroPoint + OriginYOffset;

        uint counter = baseY;

        // Bands cover 20 rows each. With base row 3 and top row 50, the loop handles rows 3–22 and
        // 23–42, and the tail handles 43–50.
        while (counter + 20 < maxY)
        {
            var orderedBlocks = _world.AllBlocksSet.OrderBy(b => b.y).ToArray();
            yield return null;
            cleanBlocks(_world, orderedBlocks, counter, counter + 20);
            addInteractables(_world, orderedBlocks, counter, counter + 20);
            yield return null;
            counter += 20;
        }

        if (counter < maxY)
        {
            var orderedBlocks = _world.AllBlocksSet.OrderBy(b => b.y).ToArray();
            yield return null;
            cleanBlocks(_world, orderedBlocks, counter, maxY + 1);
            addInteractables(_world, orderedBlocks, counter, maxY + 1);
            yield return null;
        }

        // The elevators are copied to a list first because they are removed and replaced inside
        // the loop. An elevator survives only if some block exists in its column between
        // MinElevatorTravelDistance + 1 rows above it and maxY. Otherwise it becomes a walkable
        // block.
        List<ElevatorBlock> elevators = World.Instance.AllBlocksSet.OfType<ElevatorBlock>().ToList();
        foreach (ElevatorBlock elevator in elevators)
        {
            bool found = false;
            for (uint y = elevator.y + 1 + GeneratorValues.MinElevatorTravelDistance; y <= maxY; y++)
            {
                if (world.Exists(elevator.x, y))
                {
                    found = true;
                    break;
                }
            }

            if (!found)
            {
                world.RemoveBlock(elevator);
                world.AddBlock(new TraversableBlock(elevator.x, elevator.y));
            }
        }

        // Chunks already holding a portal. Each chunk gets at most one.
        HashSet<Chunk> chunksWithPortal = new HashSet<Chunk>();

        foreach (var col in World.Instance.Blocks)
        {
            // Top block of each column. A portal goes on the cell above a walkable or floating
            // top, unless the top's chunk has one already or a portal lies within
            // PortalConstraints (5 columns and 8 rows either way) of that cell.
            uint y = col.Value.Max(bl => bl.Key);
            Block block = World.Instance[col.Key, y];
            if (chunksWithPortal.Contains(block.ChunkHandle) || blocksOfTypeInBuffer<PortalBlock>(_world, block.x, block.y + 1, GeneratorValues.PortalConstraints))
            {
                continue;
            }
            if (block.isBase<TraversableBlock>() || block is FloatingBlock)
            {
                chunksWithPortal.Add(block.ChunkHandle);
                World.Instance.AddBlock(new PortalBlock(block.x, block.y + 1));
            }
        }
    }

    /// <summary>
    /// Cuts a chunk out of the tree. Its children lose their parent, and the parent's matching
    /// child slot is cleared. A chunk not found in Chunks by Start/End equality leaves all links
    /// untouched. Chunk does not overload ==, so the parent-slot match is by reference. World
    /// blocks are not removed here.
    /// </summary>
    public void RemoveChunk(Chunk _chunk)
    {
        if (!Chunks.Remove(_chunk))
        {
            return;
        }

        if (_chunk.NextLeft != null)
        {
            _chunk.NextLeft.Parent = null;
        }

        if (_chunk.NextRight != null)
        {
            _chunk.NextRight.Parent = null;
        }

        if (_chunk.Parent != null)
        {
            if (_chunk.Parent.NextLeft == _chunk)
            {
                _chunk.Parent.NextLeft = null;
            }
            else if (_chunk.Parent.NextRight == _chunk)
            {
                _chunk.Parent.NextRight = null;
            }
        }
    }

    /// <summary>
    /// Gives _parent a left and a right child. The high-risk-high-reward chance is read from the
    /// difficulty curve at the parent's middle row, measured as height above the base row (0 when
    /// the parent is below it). A coin flip picks the side, so only one side can become a reward
    /// chunk and the other is generated normally.
    /// </summary>
    private void createForkInTheWorldAt(Chunk _parent, World _world)
    {
        uint baseY = OriginYOffset + SemanticZeroPoint;
        // The cast applies to the sum before halving: start y 10 and end y 17 give 13.
        uint pY = (uint) (_parent.Start.y + _parent.End.y)/2;
        var hrhr = UnityEngine.Random.value <= BDifficultyManager.Instance.GetLerpedValue(BDifficultyManager.Instance.CurrentDifficulty.HighRiskHighRewardChance, (uint) (pY < baseY ? 0 : (int)(pY - baseY)));
        var isLeftHrhr = UnityEngine.Random.value <= 0.5f;
        if (hrhr && isLeftHrhr)
        {
            fillChunkHRHR(_parent, _world, -1);
        }
        else
        {
            createWorldBlocksFromChunk(createNewChunk(_parent, -1), _world);
        }

        if (hrhr && !isLeftHrhr)
        {
            fillChunkHRHR(_parent, _world, 1);
        }
        else
        {
            createWorldBlocksFromChunk(createNewChunk(_parent, 1), _world);
        }
    }

    /// <summary>
    /// Depth-first. Both children of _cur are forked, then each is recursed into with one less
    /// depth. createForkInTheWorldAt always sets both child links, so the chunks passed down are
    /// not null.
    /// </summary>
    private void fillRecursiveLeftRight(Chunk _cur, World _world, int depth)
    {
        if (depth <= 0)
        {
            return;
        }

        Chunk derivedLeft = _cur.NextLeft;
        if (derivedLeft != null)
        {
            createForkInTheWorldAt(derivedLeft, _world);
        }

        Chunk derivedRight = _cur.NextRight;
        if (derivedRight != null)
        {
            createForkInTheWorldAt(derivedRight, _world);
        }
        fillRecursiveLeftRight(derivedLeft, _world, depth - 1);
        fillRecursiveLeftRight(derivedRight, _world, depth - 1);
    }

    /// <summary>
    /// Builds the tutorial at absolute rows above OriginYOffset, ignoring SemanticZeroPoint.
    /// Columns ±1..±4 get breakables in rows 4–6 and walkable blocks in row 7. Floating steps
    /// follow at x ±3, ±2 and ±1 in rows 8, 9 and 10, then a floating block at (0, 10) and an
    /// elevator at (0, 11). curY is 8 after the steps, so the method returns 8 + 5 + 3 + 1 = 17.
    /// </summary>
    private uint createTutorialChunk(World _world)
    {
        uint curY = 1;
        for(; curY <= 4; curY++)
        {
            for (int curX = 1; curX <= 4; curX++)
            {
                if(curY == 4)
                {
                    _world.AddBlock(new TraversableBlock(-curX, curY + OriginYOffset));
                    _world.AddBlock(new TraversableBlock(curX, curY + OriginYOffset));
                }
                else
                {
                    _world.AddBlock(new BreakableBlock(-curX, curY + OriginYOffset, 1));
                    _world.AddBlock(new BreakableBlock(curX, curY + OriginYOffset, 1));
                }
            }
        }
        for (int curX = 3; curX >= 1; curX--)
        {
            _world.AddBlock(new FloatingBlock(-curX, curY + OriginYOffset));
            _world.AddBlock(new FloatingBlock(curX, curY + OriginYOffset));
            curY++;
        } 

        _world.AddBlock(new FloatingBlock(0, curY + OriginYOffset - 1));
        _world.AddBlock(new ElevatorBlock(0, curY + OriginYOffset));
        return curY += (5 + OriginYOffset + 1);
    }

    /// <summary>
    /// Child chunk on side _dir (-1 left, 1 right), starting one column out and one row above the
    /// parent's end. A negative _forceSlope means the slope is drawn from the difficulty's range.
    /// </summary>
    private Chunk createNewChunk(Chunk _parent, int _dir, float _forceSlope = -1)
    {
        float slope = _forceSlope < 0
            ? Random.Range(BDifficultyManager.Instance.CurrentDifficulty.Generation.MinSlope,
                BDifficultyManager.Instance.CurrentDifficulty.Generation.MaxSlope)
            : _forceSlope;
        // The + 1 makes the maximum reachable, because Random.Range excludes it for ints. Example:
        // parent end (0, 3), upTo 6 and slope 1.5 give x reach 4, so a left chunk runs from (-1,
        // 4) to (-4, 9).
        int upTo = Random.Range(BDifficultyManager.Instance.CurrentDifficulty.Generation.MinRowsBeforeFork, BDifficultyManager.Instance.CurrentDifficulty.Generation.MaxRowsBeforeFork + 1);
        int x = _dir*(int) (upTo/slope);

        int parentEndX = _parent.End.x;
        int parentEndY = _parent.End.y;

        Chunk chunk = new Chunk(parentEndX + _dir, parentEndY + 1, parentEndX + x, parentEndY + upTo)
        {
            Parent = _parent
        };
        if (_dir == 1)
        {
            _parent.NextRight = chunk;
        }
        else
        {
            _parent.NextLeft = chunk;
        }
        // If an equal chunk is already stored, the set keeps the old one, but the parent link
        // above still points at this new object.
        Chunks.Add(chunk);

        return chunk;
    }

    /// <summary>
    /// Reward chunk with slope forced to 1. Its line is then an exact diagonal, so each column from
    /// Start.x to End.x is visited once. The reward roll splits into thirds: key and door, a crate
    /// column at the far end, or an elevator on the far end's top.
    /// </summary>
    private void fillChunkHRHR(Chunk _parent, World _world, int _dir)
    {
        Chunk chunk = createNewChunk(_parent, _dir, 1);
        float rewardRoll = UnityEngine.Random.value;
        HRHRType reward = rewardRoll <= .33 ? HRHRType.KeyDoor : rewardRoll <= .66 ? HRHRType.StackOCrates : HRHRType.Elevator;
        Block rewardTargetBlock = null;
        Block rewardKeyBlock = null;
        int dir = chunk.End.x - chunk.Start.x > 0 ? 1 : -1;
        int dangerCount = 0;
        BresenhamLine.Line(chunk.Start.x, chunk.Start.y, chunk.End.x, chunk.End.y,
            (_x, _y) =>
            {
                // Every point gets a stack of maxHeight + 1 blocks. The lower ones are breakables
                // worth getBreakCount() + 1, that is 2 to 4, and the top one is chosen separately.
                uint maxHeight =
                    (uint)
                        UnityEngine.Random.Range(BDifficultyManager.Instance.CurrentDifficulty.Generation.MinAddHeight,
                            BDifficultyManager.Instance.CurrentDifficulty.Generation.MaxAddHeight + 1);
                for (uint h = 0; h <= maxHeight; h++)
                {
                    uint actualY = (uint) (_y + h);
                    Block toAdd = null;
                    // While fewer than two hazards have come in a row, a roll up to 0.2 gives
                    // spikes and one up to 0.4 gives a turret, each only if the difficulty allows
                    // it. With spikes disallowed, any roll up to 0.4 can give a turret. Otherwise
                    // a walkable block is used, which resets the run. dangerCount lives outside
                    // the line callback, so the run carries from column to column.
                    Action chooseTopBlock = () =>
                    {
                        float hazardRoll = UnityEngine.Random.value;
                        if (dangerCount < 2)
                        {
                            if (hazardRoll <= .2f && BDifficultyManager.Instance.CurrentDifficulty.AllowedHazards.Spikes)
                            {
                                toAdd = new SpikeBlock(_x, actualY);
                                dangerCount++;
                            }
                            else if (hazardRoll <= .4 && BDifficultyManager.Instance.CurrentDifficulty.AllowedHazards.Turret)
                            {
                                toAdd = new TurretBlock(_x, actualY);
                                dangerCount++;
                            }
                        }
                        if (toAdd == null)
                        {
                            toAdd = new TraversableBlock(_x, actualY);
                            dangerCount = 0;
                        }
                    };
                    if (h == maxHeight)
                    {
                        // The far-end column is either the elevator top or a normal top, recorded
                        // as the block the door will stand on.
                        if (_x == chunk.End.x)
                        {
                            if (reward == HRHRType.Elevator)
                            {
                                toAdd = new ElevatorBlock(_x, actualY);
                            }
                            else
                            {
                                chooseTopBlock();
                                rewardTargetBlock = toAdd;
                            }
                        }
                        else
                        {
                            chooseTopBlock();
                            // The column one step back toward the start supplies the block the key
                            // will rest on.
                            if (chunk.End.x - dir == _x)
                            {
                                rewardKeyBlock = toAdd;
                            }
                        }
                    }
                    else
                    {
                        uint breakCount = getBreakCount() + 1;
                        // For the crate reward, everything under the far-end top is one-hit
                        // crates.
                        if (_x == chunk.End.x && reward == HRHRType.StackOCrates)
                        {
                            toAdd = new CrateBlock(_x, actualY, 1);
                        }
                        else
                        {
                            toAdd = new BreakableBlock(_x, actualY, breakCount);
                        }
                    }
                    toAdd.ChunkHandle = chunk;
                    _world.AddBlock(toAdd);
                }

                return true;
            });

        // The door goes on the far-end top. A key goes on the column before it, but only while the
        // player holds no keys.
        if (reward == HRHRType.KeyDoor)
        {
            var doorBlock = new DoorBlock(rewardTargetBlock.x, rewardTargetBlock.y + 1, true);
            doorBlock.ChunkHandle = chunk;
            _world.AddBlock(doorBlock);

            if (Player.KeyCount == 0) 
            {
                var keyBlock = new KeyBlock(rewardKeyBlock.x, rewardKeyBlock.y + 1);
                keyBlock.ChunkHandle = chunk;
                _world.AddBlock(keyBlock);
            }
        }
    }

    /// <summary>
    /// Regular chunk. Each Bresenham point from Start to End gets a stack of maxHeight + 1 blocks
    /// from its y upward, with breakable types below and a walkable-type pick on top. When the line
    /// is steeper than 45 degrees, several points share an x and their stacks overlap in one
    /// column.
    /// </summary>
    private static void createWorldBlocksFromChunk(Chunk _chunk, World _world)
    {
        uint baseRow = OriginYOffset + SemanticZeroPoint;
        BresenhamLine.Line(_chunk.Start.x, _chunk.Start.y, _chunk.End.x, _chunk.End.y,
            (_x, _y) =>
            {
                uint maxHeight =
                    (
                        uint)
                        UnityEngine.Random.Range(BDifficultyManager.Instance.CurrentDifficulty.Generation.MinAddHeight,
                            BDifficultyManager.Instance.CurrentDifficulty.Generation.MaxAddHeight + 1);
                for (uint h = 0; h <= maxHeight; h++)
                {
                    uint actualY = (uint) (_y + h);
                    // Height of this cell above the base row, 0 for any row under it. It is passed
                    // on before the cell's block is chosen.
                    uint heightAboveBase = (uint)(actualY < baseRow ? 0 : (int)(actualY - baseRow));
                    BDifficultyManager.Instance.UpdateMicroValues(heightAboveBase);
                    Block toAdd = null;
                    if (h == maxHeight)
                    {
                        toAdd = determineTraverableType(_world, _x, actualY);
                    }
                    else
                    {
                        toAdd = determineBreakableType(_world, _x, actualY);
                    }
                    toAdd.ChunkHandle = _chunk;
                    _world.SafeAddBlock(toAdd);
                }

                return true;
            });
    }

    /// <summary>
    /// The bands are cumulative. With Crystal2SpawnChance 0.1 and Crystal3SpawnChance 0.05, r =
    /// 0.08 gives 2, r = 0.12 drops to 0.02 and gives 3, and r = 0.5 gives 1.
    /// </summary>
    private static uint getBreakCount()
    {
        float r = Random.value;
        if (r <= GeneratorValues.Crystal2SpawnChance)
        {
            return 2;
        }
        r -= GeneratorValues.Crystal2SpawnChance;

        if (r <= GeneratorValues.Crystal3SpawnChance)
        {
            return 3;
        }
        return 1;
    }

    /// <summary>
    /// Crate with CrateSpawnChance (0.06), otherwise a breakable. The break count comes from
    /// getBreakCount's own roll, separate from r.
    /// </summary>
    private static Block determineBreakableType(World _world, int _x, uint _y, bool _skipCrate = false)
    {
        float r = Random.value;
        uint breakCount = getBreakCount();
        if (!_skipCrate && r <= GeneratorValues.CrateSpawnChance)
        {
            return new CrateBlock(_x, _y, breakCount);
        }
        return new BreakableBlock(_x, _y, breakCount);
    }

    private delegate LinkedList<Block> FillType(Chunk _parent, World _world, int _dir);

    /// <summary>
    /// One roll walks cumulative bands: spikes, then elevator, then turret. When a band's condition
    /// fails (hazard not allowed, or an elevator or turret already within its constraint box), the
    /// result is a walkable block rather than a try at the next band. With SpikeSpawnChance 0.1 and
    /// ElevatorChance 0.05, r = 0.12 lands in the elevator band.
    /// </summary>
    private static Block determineTraverableType(World _world, int _x, uint _y)
    {
        float r = Random.value;
        if (r <= GeneratorValues.SpikeSpawnChance)
        {
            if (BDifficultyManager.Instance.CurrentDifficulty.AllowedHazards.Spikes)
            {
                return new SpikeBlock(_x, _y);
            }
        }
        else
        {
            r -= GeneratorValues.SpikeSpawnChance;
            if (r <= GeneratorValues.ElevatorChance)
            {
                if (!blocksOfTypeInBuffer<ElevatorBlock>(_world, _x, _y, GeneratorValues.ElevatorConstraints))
                {
                    return new ElevatorBlock(_x, _y);
                }
            }
            else
            {
                r -= GeneratorValues.ElevatorChance;
                if (r <= GeneratorValues.TurretSpawnChance)
                {
                    if (BDifficultyManager.Instance.CurrentDifficulty.AllowedHazards.Turret && !blocksOfTypeInBuffer<TurretBlock>(_world, _x, _y, GeneratorValues.TurretConstraints))
                    {
                        return new TurretBlock(_x, _y);
                    }
                }
            }
        }

        return new TraversableBlock(_x, _y);
    }

    /// <summary>
    /// Within rows [_startY, _endY) and above the base row, removes a non-pickup, non-enterable
    /// block when it stands on a walkable one. Each block is checked both as the upper neighbour of
    /// the current block and as the current block over its support. The array is sorted by y, so
    /// the first block at or past _endY ends the pass. Blocks removed earlier in the pass fail the
    /// world lookup and are skipped.
    /// </summary>
    private static void cleanBlocks(World _world, Block[] _orderBlocks, uint _startY, uint _endY)
    {
        for (int c = 0; c < _orderBlocks.Length; c++)
        {
            Block block = _orderBlocks[c];
            if (block.y >= _endY)
            {
                return;
            }
            if (block.y < _startY || block.y <= OriginYOffset + SemanticZeroPoint)
            {
                continue;
            }
            if (_world[block.x, block.y] != block)
            {
                continue;
            }

            Block below = _world[block.x, block.y - 1];
            Block above = _world[block.x, block.y + 1];
            // A block with the player directly above is skipped entirely, so the player is not
            // removed as its upper neighbour.
            if (Player.PlayerBlock != null && above == Player.PlayerBlock)
            {
                continue;
            }

            if (block is TraversableBlock && above != null && !(above is PickupBlock) && !(above is EnterableBlock))
            {
                _world.RemoveBlock(above);
            }

            if (below is TraversableBlock && below.y > OriginYOffset + SemanticZeroPoint &&
                !(block is PickupBlock) && !(block is EnterableBlock))
            {
                _world.RemoveBlock(block);
            }
        }
    }

    /// <summary>
    /// Only walkable or floating tops in rows [_startY, _endY), above the base row, still in the
    /// world and with an empty cell above are considered. Each gets one roll: a key or door first,
    /// then a coin band. Example: r = 0.05 misses the 0.02 key band, drops to 0.03, and gives a
    /// coin at the default 0.12 coin chance.
    /// </summary>
    private static void addInteractables(World _world, Block[] _orderedBlocks, uint _startY, uint _endY)
    {
        for (int i = 0; i < _orderedBlocks.Length; i++)
        {
            Block curBlock = _orderedBlocks[i];
            float r = Random.value;
            int x = curBlock.x;
            uint y = curBlock.y + 1;
            if (curBlock.y >= _endY)
            {
                return;
            }
            if (curBlock.y < _startY || (!curBlock.isBase<TraversableBlock>() && !(curBlock is FloatingBlock)))
            {
                continue;
            }
            if (curBlock.y < OriginYOffset + SemanticZeroPoint + 1 || _world.Exists(x, y))
            {
                continue;
            }
            if (_world[curBlock.x, curBlock.y] != curBlock)
            {
                continue;
            }
            Block toAdd = null;
            if (r <= GeneratorValues.KeySpawnChance)
            {
                // A key or door needs more than KeyMinY rows above SemanticZeroPoint and no door
                // within KeyConstraints. A player with no keys gets a key unless one is near, and
                // a player holding keys gets a door.
                if (y - SemanticZeroPoint > BDifficultyManager.Instance.CurrentDifficulty.KeyMinY &&
                    !blocksOfTypeInBuffer<DoorBlock>(_world, x, y, GeneratorValues.KeyConstraints))
                {
                    if (Player.KeyCount == 0)
                    {
                        if (!blocksOfTypeInBuffer<KeyBlock>(_world, x, y, GeneratorValues.KeyConstraints))
                        {
                            toAdd = new KeyBlock(x, y);
                        }
                    }
                    else toAdd = new DoorBlock(x, y, true);
                }
            }
            else
            {
                r -= GeneratorValues.KeySpawnChance;
                if (r <= GeneratorValues.CoinChance)
                {
                    toAdd = new CoinBlock(x, y);
                }
                else
                {
                    r -= GeneratorValues.CoinChance;
                }
            }
            if (toAdd == null)
                continue;

            _world.SafeAddBlock(toAdd);
        }
    }

    /// <summary>
    /// True when a T block lies anywhere in the box BufferX columns and BufferY rows either side of
    /// (_x, _y), excluding the centre cell. PortalConstraints (5, 8) scans 11 columns by 17 rows.
    /// </summary>
    private static bool blocksOfTypeInBuffer<T>(World _world, int _x, uint _y, SpawnConstraints _buffer)
        where T : Block
    {
        for (int x = 0; x <= _buffer.BufferX; x++)
        {
            for (uint y = 0; y <= _buffer.BufferY; y++)
            {
                if (x == 0 && y == 0)
                {
                    continue;
                }
                if (_world.Blocks.ContainsKey(_x + x))
                {
                    var col = _world.Blocks[_x + x];
                    if (col.ContainsKey(_y + y) && col[_y + y] is T)
                    {
                        return true;
                    }
                    if (col.ContainsKey(_y - y) && col[_y - y] is T)
                    {
                        return true;
                    }
                }
                if (_world.Blocks.ContainsKey(_x - x))
                {
                    var col = _world.Blocks[_x - x];
                    if (col.ContainsKey(_y + y) && col[_y + y] is T)
                    {
                        return true;
                    }

                    if (col.ContainsKey(_y - y) && col[_y - y] is T)
                    {
                        return true;
                    }
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Reward kind for a high-risk-high-reward chunk, drawn in roughly equal thirds.
    /// </summary>
    private enum HRHRType
    {
        KeyDoor,
        StackOCrates,
        Elevator
    }

    /// <summary>
    /// One sloped segment from Start to End in block coordinates. It is linked into a binary tree
    /// through Parent and two child slots, which createNewChunk sets and RemoveChunk clears.
    /// </summary>
    public class Chunk
    {
        public readonly IntVector Start;
        public readonly IntVector End;

        public Chunk Parent;
        public Chunk NextLeft;
        public Chunk NextRight;

        public Chunk(int _sx, int _sy, int _ex, int _ey)
        {
            Start = new IntVector(_sx, _sy);
            End = new IntVector(_ex, _ey);
        }

        public override string ToString()
        {
            return string.Format("{0} to {1}", Start, End);
        }

        /// <summary>
        /// The hash comes from the formatted Start and End, matching Equals, so chunks with the
        /// same endpoints count as one in a set.
        /// </summary>
        public override int GetHashCode()
        {
            return ToString().GetHashCode();
        }

        public override bool Equals(object obj)
        {
            Chunk c = obj as Chunk;
            if (c != null)
            {
                return c.Start.Equals(Start) && c.End.Equals(End);
            }
            return false;
        }
    }
}
