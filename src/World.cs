/*
 * Keeps the game's grid of blocks as a sparse map from column x to row y to block, with a flat set
 * of blocks beside it, and swaps whole worlds for a secret room. CreateSpecialRoomWorld parks the
 * current world in tempWorldInstance, hides its blocks and hazards, saves the player's cell and
 * the camera, switches to the Secret environment and generates a new world where the player stands
 * on a door. DestroySpecialRoomWorld undoes each of those steps and runs only while a backup
 * exists. The instance methods add, remove, move and query blocks and prune rows behind the
 * player.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Debug = UnityEngine.Debug;

/// <summary>
/// instance is the only way to access the world.
/// </summary>
public class World
{
    /// <summary>
    /// Player cell saved on entering the secret room and restored on leaving it.
    /// </summary>
    private static int worldX;
    private static uint worldY;

    private World()
    {
        Blocks = new Dictionary<int, Dictionary<uint, Block>>();
        AllBlocksSet = new HashSet<Block>();
    }

    private static Vector3 cameraPos;
    /// <summary>
    /// Non-null only while the secret room is active; both room coroutines test it, so entering
    /// twice or leaving without entering does nothing.
    /// </summary>
    private static World tempWorldInstance = null;
    private static World instance;

    public static World Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new World();
            }
            return instance;
        }
    }

    /// <summary>
    /// Hazard generators switched off on entry and back on at exit.
    /// </summary>
    private static BProjectileTrainGenerator[] hazards;
    /// <summary>
    /// Parent of every secret-room block transform, so destroying it at exit removes all their
    /// visuals at once.
    /// </summary>
    private static GameObject parentForSpecial;

    public static bool InSpecial = false;

    public static IEnumerator CreateSpecialRoomWorld()
    {
        if (instance != null && tempWorldInstance == null)
        {
            InSpecial = true;
            // backup
            tempWorldInstance = instance;

            foreach (KeyValuePair<int, Dictionary<uint, Block>> col in instance.Blocks)
            {
                foreach (KeyValuePair<uint, Block> row in col.Value)
                {
                    // The player block carries over into the room and stays visible; blocks
                    // without a TransformHandle have nothing to hide.
                    if (row.Value != Player.PlayerBlock && row.Value.TransformHandle)
                    {
                        row.Value.SetActive(false);
                    }
                }
            }

            hazards = GameObject.FindObjectsOfType<BProjectileTrainGenerator>();
            foreach (var h in hazards)
            {
                h.gameObject.SetActive(false);
            }

            // Saved before the player is moved onto the room's door.
            worldX = Player.PlayerBlock.x;
            worldY = Player.PlayerBlock.y;

            cameraPos = Camera.main.transform.position;

            // Stored before the switch so the exit can restore the previous environment.
            EnvironmentManager.ReturnEnvAfterSecret = EnvironmentManager.CurrentEnvironment;
            EnvironmentManager.CurrentEnvironment = GameEnvironment.Secret;

            // The cache fill is awaited so generation and visuals below see the Secret
            // environment's prefabs; the elevator pool and effects pools are not awaited.
            yield return BCoroutine.Instance.StartCoroutine(PrefabCache.FillCache());
            BCoroutine.Instance.StartCoroutine(ElevatorBlock.ElevatorMidPool.Fill(15, 5));
            PfxPoolManager.FillPoolForSpcial();

            Camera.main.GetComponent<BBackgroundPicker>().DestroyCurrentBackground();
            Camera.main.GetComponent<BBackgroundPicker>().CreateBackgroundForEnvironment();
            // The old world stays reachable through tempWorldInstance, so its blocks survive the
            // swap.
            instance = new World();


            parentForSpecial = new GameObject("specialWorldParent");
            parentForSpecial.transform.SetParent(BWorldRenderer.Instance.BlockParent.parent);

            SpecialWorldGenerator.UpdateChunk(instance);

            foreach (KeyValuePair<int, Dictionary<uint, Block>> col in instance.Blocks)
            {
                foreach (KeyValuePair<uint, Block> row in col.Value)
                {
                    row.Value.CreateVisual(keepActive: true);
                    row.Value.TransformHandle.SetParent(parentForSpecial.transform, true);
                }
            }


            // Waits one frame after creating visuals before looking for the door.
            yield return null;

            // The first DoorBlock met in dictionary order wins; the player takes its cell in the
            // grid. With no door the player keeps its old coordinates.
            bool doorFound = false;
            foreach (KeyValuePair<int, Dictionary<uint, Block>> col in instance.Blocks)
            {
                foreach (KeyValuePair<uint, Block> row in col.Value)
                {
                    DoorBlock db = row.Value as DoorBlock;
                    if (db != null)
                    {
                        db.HasBeenEntered = true;
                        BInputManager.Instance.SetDoorInSpecial(db);
                        BInputManager.Instance.SetDoorToSpecialVisible(false);
                        Player.PlayerBlock.UpdateLocationAndTransform(db.x, db.y, true, null, null);
                        instance.Blocks[db.x][db.y] = Player.PlayerBlock;
                        doorFound = true;
                        break;
                    }
                }
                if (doorFound)
                {
                    break;
                }
            }

            PrefabCache.LoadAudio();
            BCoroutine.Instance.StartCoroutine(BAudioManager.Instance.PlayMusic(PrefabCache.CurrentSong));

            BCameraCreepAndFollow.Go(Player.PlayerBlock);
            // Places the camera 200 units toward the viewer from the player's world position.
            Camera.main.transform.position = Vector3.forward * -200f + Block.BlockSpaceToWorldSpace(Player.PlayerBlock.x,
                Player.PlayerBlock.y);

            BGameStateManager.CurrentGameState = GameState.Gameplay;
            BGameCenterManager.ReportProgress(GameCenterConstants.AchFirstSecretRoom, 100);
        }
    }

    public static IEnumerator DestroySpecialRoomWorld()
    {
        if (instance != null && tempWorldInstance != null)
        {
            // Removes all secret-room visuals through their shared parent.
            Object.Destroy(parentForSpecial);
            parentForSpecial = null;

            foreach (var h in hazards)
            {
                // Skips generators whose objects no longer exist.
                if (h.gameObject != null)
                {
                    h.gameObject.SetActive(true);
                }
            }
            hazards = null;

            // Restored before the cache fill and background rebuild so both match the returning
            // environment.
            EnvironmentManager.CurrentEnvironment = EnvironmentManager.ReturnEnvAfterSecret;

            yield return BCoroutine.Instance.StartCoroutine(PrefabCache.FillCache());
            // Waited for: a game cleaned up right after this clears the cache the fill reads.
            yield return BCoroutine.Instance.StartCoroutine(ElevatorBlock.ElevatorMidPool.Fill(15, 5));

            Camera.main.GetComponent<BBackgroundPicker>().DestroyCurrentBackground();
            Camera.main.GetComponent<BBackgroundPicker>().CreateBackgroundForEnvironment();
            // Empties the room's grid, then reinstates the backed-up world.
            instance.Blocks.Clear();
            instance = tempWorldInstance;


            foreach (KeyValuePair<int, Dictionary<uint, Block>> col in instance.Blocks)
            {
                foreach (KeyValuePair<uint, Block> row in col.Value)
                {
                    if (row.Value != Player.PlayerBlock && row.Value.TransformHandle)
                    {
                        row.Value.SetActive(true);
                    }
                }
            }

            PrefabCache.LoadAudio();
            BCoroutine.Instance.StartCoroutine(BAudioManager.Instance.PlayMusic(PrefabCache.CurrentSong));
            // Cleared here so CreateSpecialRoomWorld can run again.
            tempWorldInstance = null;

            // The main grid still holds the player at these saved coordinates, since entering the
            // room only changed the room's grid.
            Player.PlayerBlock.UpdateLocationAndTransform(worldX, worldY, true, null, null);
            instance.MoveBlockTo(Player.PlayerBlock, worldX, worldY, false);

            BCameraCreepAndFollow.Go(Player.PlayerBlock, true);
            Camera.main.transform.position = cameraPos; 

            InSpecial = false;
            BInputManager.Instance.SetDoorToSpecialVisible(true);
        }
        yield return null;
    }

    public readonly Dictionary<int, Dictionary<uint, Block>> Blocks;
    public HashSet<Block> AllBlocksSet { get; private set; }

    /// <summary>
    /// Needs column 0 to exist and be non-empty. Starts from its highest row and scans upward for
    /// the first gap, standing the player above the block below it: rows 0,1,2,5 give a start at
    /// row 2 and the player at (0,3); rows 0 to 4 with no gap give the player row 5.
    /// </summary>
    public void AddPlayer()
    {
        var sortedRows = Blocks[0].OrderBy(bl => bl.Key).ToList();
        Block start = sortedRows[sortedRows.Count - 1].Value;


        for (int i = 1; i < sortedRows.Count; ++i)
        {
            var prevRow = sortedRows[i - 1].Key;
            // Keys are sorted and distinct, so Key is above prevRow and the uint subtraction
            // cannot wrap.
            if(sortedRows[i].Key - 1 != prevRow)
            {
                // gap
                start = sortedRows[i - 1].Value;
                break;
            }
        }

        if (start != null)
        {
            Player.InitPlayer(start.x, start.y + 1);
            AddBlock(Player.PlayerBlock);
        }
    }

    /// <summary>
    /// Clears only the collections; block GameObjects are not destroyed here.
    /// </summary>
    public void DestroyWorld()
    {
        Blocks.Clear();
        AllBlocksSet.Clear();
        System.GC.Collect();
    }

    /// <summary>
    /// Returns null for an empty cell instead of throwing.
    /// </summary>
    public Block this[int _x, uint _y]
    {
        get
        {
            return Exists(_x, _y) ? Blocks[_x][_y] : null;
        }
    }

    public bool Exists(int _x, uint _y)
    {
        return Blocks.ContainsKey(_x) && Blocks[_x].ContainsKey(_y);
    }

    /// <param name="_removeGObj">when false, continues to exist in the scene as is</param>
    public bool RemoveBlock(Block _block, bool _removeGObj = true, float _destroyDelay = 0.0f)
    {
        // Null and the player block are refused; only the player case logs a warning.
        if (_block == null || _block == Player.PlayerBlock)
        {
            if (_block != null && _block == Player.PlayerBlock)
            {
                Debug.LogWarning("can't remove playerBlock");
            }
            return false;
        }

        bool result = false;

        // Removes only when this exact block sits at its own coordinates; a block whose cell holds
        // another instance returns false and is left alone.
        if (this[_block.x, _block.y] == _block)
        {
            Blocks[_block.x].Remove(_block.y);
            AllBlocksSet.Remove(_block);
            _block.ChunkHandle = null;
            result = true;
            // Dropping empty columns keeps ContainsKey(x) true only for columns with blocks.
            if (Blocks[_block.x].Count == 0)
            {
                Blocks.Remove(_block.x);
            }
        }
        
        // ReleaseInPool is called only when the block was removed, has a transform and removal was
        // asked for; if it returns true the object went back to its pool and is not destroyed.
        if (result && _block.TransformHandle && _removeGObj && !_block.ReleaseInPool())
        {
            // if coming off clone in a pool, release rather than destroy
            Object.Destroy(_block.TransformHandle.gameObject, _destroyDelay);
        }

        return result;
    }

    /// <summary>
    /// Replaces any occupant, whose GameObject RemoveBlock destroys. If the occupant is the player,
    /// RemoveBlock refuses and the Add below throws on the duplicate key. If the occupant was its
    /// column's last block, the column is removed and recreated below.
    /// </summary>
    public void AddBlock(Block _block)
    {
        if (Blocks.ContainsKey(_block.x) && Blocks[_block.x].ContainsKey(_block.y))
        {
            RemoveBlock(this[_block.x, _block.y]);
        }

        if (!Blocks.ContainsKey(_block.x))
        {
            Blocks.Add(_block.x, new Dictionary<uint, Block>());
        }

        Blocks[_block.x].Add(_block.y, _block);
        AllBlocksSet.Add(_block);
    }

    /// <summary>
    /// Never replaces; returns false when the cell is taken.
    /// </summary>
    public bool SafeAddBlock(Block _block)
    {
        if (!Exists(_block.x, _block.y))
        {
            if (!Blocks.ContainsKey(_block.x))
            {
                Blocks.Add(_block.x, new Dictionary<uint, Block>());
            }

            Blocks[_block.x].Add(_block.y, _block);
            AllBlocksSet.Add(_block);
            return true;
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// Scans the neighbouring column from the target's row downward and returns the first
    /// traversable or breakable block. The bound is ten rows below the player, not the target: with
    /// the player at row 25 and the target at 20, rows 20 to 16 are checked.
    /// </summary>
    private Block getBlockDelta(Block _target, int _deltaX)
    {
        Block b = null;
        uint y = _target.y;

        while (b == null && (int)y > (int)(Player.PlayerBlock.y - 10u))
        {
            b = this[_target.x + _deltaX, y--];
            if (!((b is TraversableBlock) || (b is BreakableBlock)))
            {
                b = null;
            }
        }
        return b;
    }

    /// <summary>
    /// stops lookinga at 10
    /// </summary>
    public Block GetBlockLeftOf(Block _target)
    {
        return getBlockDelta(_target, -1);
    }

    public Block GetBlockRightOf(Block _target)
    {
        return getBlockDelta(_target, 1);
    }

    /// <summary>
    /// The column must exist. Collects the unbroken stack directly above the target, stopping at
    /// the first empty row: target at row 4 with blocks at 5, 6 and 8 returns those at 5 and 6.
    /// </summary>
    public List<Block> GetAllBlocksAbove(Block _target)
    {
        List<Block> ret = new List<Block>();
        Dictionary<uint, Block> dict = Blocks[_target.x];
        if(dict == null || !dict.ContainsKey(_target.y + 1))
        {
            return ret;
        }
        Block above = dict[_target.y + 1];
        while(above != null)
        {
            ret.Add(above);
            if(!dict.ContainsKey(above.y + 1))
            {
                break;
            }
            above = dict[above.y + 1]; 
        }
        return ret;
    }

    /// <summary>
    /// Column must exist; blocks come back bottom row first.
    /// </summary>
    public List<Block> GetAllBlocksInColumn(int _x)
    {
        return Blocks[_x].OrderBy(b => b.Key).Select(b => b.Value).ToList();
    }

    /// <summary>
    /// set the dictionaries and the block coordinates
    /// </summary>
    public void MoveBlockTo(Block _block, int _x, uint _y, bool _updateTransform = true)
    {
        // The destination column must exist. Any block already at the destination is dropped from
        // the grid only; its GameObject and AllBlocksSet entry stay.
        if (_block.x != _x || _block.y != _y)
        {
            Blocks[_x].Remove(_y);
            // Uses the block's old coordinates, so it must run before UpdateLocationAndTransform
            // changes them. With _updateTransform false the caller sets x and y afterwards.
            Blocks[_block.x].Remove(_block.y);
            Blocks[_x].Add(_y, _block);
            
            if (_updateTransform)
            {
                _block.UpdateLocationAndTransform(_x, _y, false, null, null); // do not animate
            }
        }
    }

    public void MoveBlockDown(Block _block)
    {
        // Moves one row down in the same column and updates the transform without animation.
        MoveBlockTo(_block, _block.x, _block.y - 1);
    }

    /// <summary>
    /// Removes blocks below row _y in the seven columns centred on the player. The delay grows by
    /// 0.25 only for columns that exist, so with all seven present the removals are delayed 0, 0.25
    /// and so on up to 1.5 seconds. It reads World.Instance's grid but removes through this world.
    /// </summary>
    public void PruneChunks(uint _y, ChunkGenerator _chunk)
    {
        float delay = 0;
        for (int x = -3; x <= 3; ++x)
        {
            if (!World.Instance.Blocks.ContainsKey(Player.PlayerBlock.x + x))
            {
                continue;
            }

            Dictionary<uint, Block> xCol = World.Instance.Blocks[Player.PlayerBlock.x + x];
            // Copied to a list because RemoveBlock changes the column while it is being iterated.
            foreach (var block in xCol.Values.ToList())
            {
                if (block.y < _y)
                {
                    // Runs before RemoveBlock, which sets ChunkHandle to null.
                    _chunk.RemoveChunk(block.ChunkHandle);
                    RemoveBlock(block, true, delay);
                }
            }
            delay += .25f;
        }
    }
}
