/*
 * Portal block whose visuals come from a shared static ObjectPool. LoadResources must run before
 * any portal is constructed, because the constructor copies PortalPool into poolHandle and
 * createBlock instantiates the loaded prefab.
 */
using System;
using UnityEngine;

public class PortalBlock : EnterableBlock
{
    static GameObject prefab;
    public static ObjectPool PortalPool { get; private set; }

    private static GameObject createBlock()
    {
        return UnityEngine.Object.Instantiate(prefab);
    }

    public PortalBlock(int _x, UInt32 _y) : base(_x, _y)
    {
        poolHandle = PortalPool;
    }

    protected override GameObject getPrefab
    {
        get
        {
            return prefab;
        }
    }

    public static void LoadResources()
    {
        if(PortalPool == null)
        {
            PortalPool = new ObjectPool(createBlock, initBlock);
            prefab = Resources.Load<GameObject>(
                    "Prefabs/Environments/PortalPrefab");
        }
    }

    public void DepressButton(float _delay)
    {
        var button = TransformHandle.GetChild(0);
        button.gameObject.AddComponent<BDepressButton>();
        // The zero-distance MoveBy acts only as a timer: after _delay seconds it sends Depress to
        // the first child, which now carries BDepressButton.
        iTween.MoveBy(button.gameObject,iTween.Hash("y",0,"time",.001f,"delay",_delay,"oncomplete","Depress","oncompletetarget",button.gameObject));
    }
}
