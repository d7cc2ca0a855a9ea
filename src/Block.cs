using System;
using UnityEngine;

/// <summary>
/// A cell of the world. The visual is made on demand by CreateVisual, from the block's pool or
/// from its prefab, and TransformHandle stays null until then.
/// </summary>
public class Block
{
    public int x { get; protected set; }
    public UInt32 y { get; protected set; }
    public Transform TransformHandle { get; protected set; }
    public ChunkGenerator.Chunk ChunkHandle { get; set; }

    /// <summary>
    /// The pool the visual is acquired from; null means the prefab is instantiated.
    /// </summary>
    protected ObjectPool poolHandle;
    private bool visualFromPool;

    public Block(int _x, UInt32 _y)
    {
        x = _x;
        y = _y;
    }

    /// <summary>
    /// Pool initializer: a pooled instance takes the name, scale and rotation of the prefab picked
    /// for the block, clearing what a previous owner's tweens left.
    /// </summary>
    public static void initBlock(GameObject _instance, GameObject _mimic)
    {
        if (!_mimic)
            return;
        _instance.name = _mimic.name;
        _instance.transform.localScale = _mimic.transform.localScale;
        _instance.transform.rotation = _mimic.transform.rotation;
    }

    protected virtual GameObject getPrefab
    {
        get { return PrefabCache.CurrentCache.RandomNormal(); }
    }

    /// <summary>
    /// Places a new visual on the block's cell. With keepActive the visual is a fresh instance that
    /// never goes back into the pool (the secret room destroys its visuals with their parent).
    /// </summary>
    public virtual GameObject CreateVisual(bool keepActive = false)
    {
        GameObject prefab = getPrefab;
        visualFromPool = poolHandle != null && !keepActive;
        GameObject visual = visualFromPool ? poolHandle.Acquire(prefab) : UnityEngine.Object.Instantiate(prefab);
        TransformHandle = visual.transform;
        TransformHandle.position = BlockSpaceToWorldSpace(x, y);
        return visual;
    }

    public virtual void SetActive(bool _active)
    {
        if (TransformHandle)
            TransformHandle.gameObject.SetActive(_active);
    }

    /// <summary>
    /// Gives a pooled visual back to its pool and forgets it; false when the visual is not pooled.
    /// </summary>
    public bool ReleaseInPool()
    {
        if (!visualFromPool || !TransformHandle)
            return false;
        poolHandle.Release(TransformHandle.gameObject);
        TransformHandle = null;
        visualFromPool = false;
        return true;
    }

    /// <summary>
    /// Moves the block to the cell and snaps its visual there at once, between the start and end
    /// callbacks; a caller wanting motion tweens from the old position afterwards.
    /// </summary>
    public virtual void UpdateLocationAndTransform(int _x, UInt32 _y, bool _immediate = false,
        Action _onUpdateStart = null, Action _onUpdateEnd = null)
    {
        x = _x;
        y = _y;

        if (_onUpdateStart != null)
            _onUpdateStart();

        if (TransformHandle)
            TransformHandle.position = BlockSpaceToWorldSpace(_x, _y);

        if (_onUpdateEnd != null)
            _onUpdateEnd();
    }

    /// <summary>
    /// Cells are BlockSize units square; cell (0, 0) is centred on the origin.
    /// </summary>
    public static Vector3 BlockSpaceToWorldSpace(int _x, UInt32 _y)
    {
        float size = GameplayCameraSettings.BlockSize;
        return new Vector3(_x * size, _y * size, 0f);
    }

    /// <summary>
    /// True only for exactly T, not for its subclasses.
    /// </summary>
    public bool isBase<T>() where T : Block
    {
        return GetType() == typeof(T);
    }
}
