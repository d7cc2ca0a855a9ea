using System;
using UnityEngine;

public class DoorBlock : EnterableBlock
{
    static GameObject prefab;
    public static ObjectPool DoorPool { get; private set; }

    /// <summary>
    /// Set once the player has gone through; a door is engaged only once.
    /// </summary>
    public bool HasBeenEntered { get; set; }

    private static GameObject createBlock()
    {
        return UnityEngine.Object.Instantiate(prefab);
    }

    /// <summary>
    /// Doors of the main world (_pooled) take their visual from DoorPool; secret-room doors get a
    /// fresh one. The resources are loaded here too, as doors are generated before the loading
    /// screen loads them.
    /// </summary>
    public DoorBlock(int _x, UInt32 _y, bool _pooled) : base(_x, _y)
    {
        LoadResources();
        poolHandle = _pooled ? DoorPool : null;
    }

    protected override GameObject getPrefab
    {
        get { return prefab; }
    }

    /// <summary>
    /// Repeated calls load once (again only if the loaded prefab was destroyed).
    /// </summary>
    public static void LoadResources()
    {
        if (DoorPool == null)
            DoorPool = new ObjectPool(createBlock, initBlock);
        if (!prefab)
            prefab = Resources.Load<GameObject>("Prefabs/Environments/DoorPrefab");
    }
}
