/*
 * Player's block, built from the current skin's character prefab rather than a pool. CreateVisual
 * registers the trail controller and jump motion on Player and makes the character the only
 * AudioListener. It then positions the character immediately and optionally adds a shield child.
 * The movement methods rely on PlayerAnimator and TransformHandle, which CreateVisual sets.
 */
using System;
using UnityEngine;

public sealed class PlayerBlock : Block
{
    private static GameObject shieldPrefab;
    public tk2dSpriteAnimator PlayerAnimator { get; set; }
    public GameObject PlayerGameObject { get; set; }
    public bool ShieldActive { get; private set; }
    /// <summary>
    /// Invulnerability is marked by a BInvulnerable component on the player's object, not by a
    /// field here.
    /// </summary>
    public bool IsInvulnerable { get { return TransformHandle.gameObject.GetComponent<BInvulnerable>() != null; } }
    
    public PlayerBlock(int _x, UInt32 _y, bool _setShieldActive = false) : base(_x,_y)
    {
        ShieldActive = _setShieldActive;
    }

    /// <summary>
    /// Returns true only when an active shield has a child named "shield" to animate. If that child
    /// is missing, the flag is still cleared, an error is logged and false is returned.
    /// </summary>
    public bool BreakShield()
    {
        if(ShieldActive)
        {
            ShieldActive = false;
            var shield = TransformHandle.FindChild("shield");
            if (shield)
            {
                shield.gameObject.AddComponent<BSelfDestroyer>();
                // Scales the shield to twice its size over 0.35 seconds, then sends DestroySelf to
                // the shield object, which now carries BSelfDestroyer.
                iTween.ScaleTo(shield.gameObject,iTween.Hash(
                    "scale",Vector3.one * 2f,
                    "easeType",iTween.EaseType.easeOutQuint,
                    "time",.35f,
                    "oncomplete","DestroySelf",
                    "oncompletetarget",shield.gameObject));
                return true;
            }
            Debug.LogError("Removing shield but no visual was available");
        }
        return false;
    }

    protected override GameObject getPrefab
    {   
        get
        {
            return null;
        }
    }

    int jumpFps
    {
        get { return 18; }
    }

    int breakFps
    {
        get { return 18; }
    }

    public override GameObject CreateVisual(bool _forceNonPool = false)
    {
        GameObject prefabtouse = Resources.Load<GameObject>("Prefabs/Characters/" + Player.CurrentSkin.ToString());
        
        PlayerGameObject = UnityEngine.Object.Instantiate(prefabtouse);
        PlayerGameObject.AddComponent<BDisablePrinter>();
        Player.CurrentTrailController = PlayerGameObject.AddComponent<BTrailController>();
        // Every existing AudioListener is destroyed before one is added to the player, leaving a
        // single listener on the character.
        var listeners = GameObject.FindObjectsOfType<AudioListener>();
        foreach(var listener in listeners)
            UnityEngine.Object.Destroy(listener);
        PlayerGameObject.AddComponent<AudioListener>();
        Player.CurrentJumpMotion = PlayerGameObject.GetComponent<BJumpMotion>();
        PlayerAnimator = PlayerGameObject.GetComponent<tk2dSpriteAnimator>();
        // When AltJumpTime is zero, the jump duration is derived from the Jump clip's fps, so that
        // fps is fixed at 18 here.
        if (Player.CurrentJumpMotion.AltJumpTime == 0) {
            PlayerAnimator.GetClipByName( "Jump" ).fps = jumpFps;
        }
        PlayerAnimator.GetClipByName("BreakBlock").fps = breakFps;
        

        TransformHandle = PlayerGameObject.transform;
        // Snaps into place without a jump now that TransformHandle points at the new object.
        UpdateLocationAndTransform(x,y,true);

        var type = this.GetType();
        PlayerGameObject.name = type.ToString();
        PlayerGameObject.tag = "Player";

        if(ShieldActive)
        {
            //add one more visual
            if (!shieldPrefab)
                shieldPrefab = Resources.Load<GameObject>("Prefabs/Effects/ShieldPrefab");

            var temp = UnityEngine.Object.Instantiate(shieldPrefab);
            temp.name = "shield";

            //parent it
            temp.transform.parent = PlayerGameObject.transform;

            // Puts the shield half a block above the player's origin, for example 96 units with
            // the 192-unit fallback block size.
            temp.transform.localPosition = Vector3.zero + (float)(GameplayCameraSettings.BlockSize / 2) * Vector3.up;
        }
        return PlayerGameObject;
    }

    public static Vector3 PlayerToWorldSpace(int _x, UInt32 _y)
    {
        Vector3 temp = Block.BlockSpaceToWorldSpace(_x, _y);
        // Drops the player half a block below Block's position, using integer division. The
        // Vector2 conversion also sets z to 0.
        return new Vector2(temp.x, temp.y - GameplayCameraSettings.BlockSize / 2);
    }

    public void UpdateLocationAndTransform(int _x, uint _y, Vector2 _offset = default(Vector2), bool _immediate = false, Action _onUpdateStart = null, Action _onUpdateEnd = null)
    {
        x = _x;
        y = _y;

        var pos = PlayerToWorldSpace(x,y) + (Vector3)_offset;

        if(_immediate)
        {
            TransformHandle.position = pos;
        }
        else
        {
            if (Player.CurrentJumpMotion.AltJumpTime == 0) {
                // Duration is the Jump clip's frame count over its fps, so 9 frames at 18 fps
                // gives 0.5 seconds. Otherwise AltJumpTime is used directly.
                var jumpTime = PlayerAnimator.GetClipByName("Jump").frames.Length / (float)PlayerAnimator.GetClipByName("Jump").fps;
                BBlockMotion.SetBlockInJumpMotion(TransformHandle, new JumpMotionPacket(pos, jumpTime, Player.CurrentJumpMotion.MotionPath,_onUpdateStart,_onUpdateEnd));
            } else {
                BBlockMotion.SetBlockInJumpMotion(TransformHandle, new JumpMotionPacket(pos, Player.CurrentJumpMotion.AltJumpTime, Player.CurrentJumpMotion.MotionPath, _onUpdateStart, _onUpdateEnd));
            }
        }

    }

    public override void UpdateLocationAndTransform(int _x, UInt32 _y, bool _immediate = false, Action _onUpdateStart = null, Action _onUpdateEnd = null)
    {
        UpdateLocationAndTransform(_x, _y, Vector2.zero, _immediate, _onUpdateStart, _onUpdateEnd);
    }
}
