using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public static class Player
{
	public delegate Block BlockGetter();

	public delegate void OnCollect( uint _count );

	public static List<Skin> UnlockedSkins = new List<Skin>();

	public static List<Trail> UnlockedTrails = new List<Trail>();

	public static List<BoostBadgeEquipable> UnlockedBadges = new List<BoostBadgeEquipable>();

	public static BJumpMotion CurrentJumpMotion;
	public static BTrailController CurrentTrailController;

	// test D
	public static bool HasSeenAgreement = false;
	public static bool HasSeenSponsorBadgeOverlay = false;
	public static bool HasSeenFirstReviveOpp = false;
	public static bool HideBuyPrizeOverlay = false;

	private static uint coinCount;

	private static uint keyCount;

	public static bool InElevator = false;
	public static bool LostShieldThisRound = false;

	public static event OnCollect HandleCoinCountChange;
	public static event OnCollect HandleKeyCountChange;

	public static void Reset()
	{
		PlayerBlock = null;
		CurrentJumpMotion = null;
		CurrentTrailController = null;
		// Keys reset per round and coins do not. This raises HandleKeyCountChange with 0.
		KeyCount = 0;
		InElevator = false;
		LostShieldThisRound = false;
	}

	#region Accessors

	/// <summary>
	/// The block representing the player.
	/// </summary>
	public static PlayerBlock PlayerBlock { get; private set; }

	/// <summary>
	/// The currently equipped trail.
	/// </summary>
	public static Trail CurrentTrail { get; private set; }

	/// <summary>
	/// The currently equipped boost badge.
	/// </summary>
	public static BoostBadgeEquipable CurrentBoostBadge { get; private set; }

	/// <summary>
	/// The currently equipped skin.
	/// </summary>
	public static Skin CurrentSkin { get; private set; }

	/// <summary>
	/// Number of coins a player has.
	/// </summary>
	public static uint CoinCount
	{
		get { return coinCount; }
		// A wrapped subtraction such as 5 - 10 gives 4294967291, which the int cast reads as -5,
		// so it is stored as 0. Any value above int.MaxValue is likewise stored as 0.
		set
		{
			// make sure we don't go below zero coins
			coinCount = ( uint ) Mathf.Max( ( int ) value, 0 );
			if ( HandleCoinCountChange != null )
			{
				HandleCoinCountChange( coinCount );
			}
		}
	}

	public static void SetCoinCountFromLoad( uint _count )
	{
		// don't use HandleCoinCountChange because we don't need an event on load
		coinCount = _count;
	}

	/// <summary>
	/// Number of keys that a player has.
	/// </summary>
	public static uint KeyCount
	{
		get { return keyCount; }
		set
		{
			// Unlike CoinCount, this fires before the field changes, so a handler reading KeyCount
			// still sees the old count.
			if ( HandleKeyCountChange != null )
			{
				HandleKeyCountChange( value );
			}
			keyCount = value;	
		}
	}

	#endregion

	public static void UnlockBadge( BoostBadge _toUnlock )
	{
		// SingleOrDefault throws on two entries of one type. This check keeps at most one per
		// type.
		if (
			UnlockedBadges.SingleOrDefault( ( bb ) => bb.Type == _toUnlock ) == null )
		{
			UnlockedBadges.Add( new BoostBadgeEquipable( _toUnlock ) );
		}
	}

	/// <summary>
	/// Null unequips. A type that is not unlocked leaves the current badge as it was. During Load,
	/// the Save call returns early because saveLoadBlocked is set.
	/// </summary>
	public static void EquipBadgeIfUnlocked( BoostBadge? _toEquip )
	{
		if( _toEquip != null )
		{
			BoostBadgeEquipable bbe = UnlockedBadges.SingleOrDefault( ( bb ) => bb.Type == ( BoostBadge )_toEquip );
			if( bbe != null )
			{
				CurrentBoostBadge = bbe;
			}
		}
		else
		{
			CurrentBoostBadge = null;
		}

		SaveLoadManager.Save();
	}

	public static void UnlockTrail( Trail _toUnlock )
	{
		if( !UnlockedTrails.Contains( _toUnlock ) )
		{
			UnlockedTrails.Add( _toUnlock );
		}
	}

	/// <summary>
	/// An item that is not unlocked leaves the current one unchanged. The same holds for
	/// EquipSkinIfUnlocked.
	/// </summary>
	public static void EquipTrailIfUnlocked( Trail _toEquip )
	{
		if( UnlockedTrails.Contains( _toEquip ) )
		{
			CurrentTrail = _toEquip;
		}
	}

	public static void UnlockSkin( Skin _toUnlock )
	{
		if( !UnlockedSkins.Contains( _toUnlock ) )
		{
			UnlockedSkins.Add( _toUnlock );
		}
	}

	public static void EquipSkinIfUnlocked( Skin _toEquip )
	{
		if( UnlockedSkins.Contains( _toEquip ) )
		{
			CurrentSkin = _toEquip;
		}
	}



	#region API

	/// <summary>
	/// Controls the initialization of a player.
	/// </summary>
	/// <param name="_x">X position of the player block on init.</param>
	/// <param name="_y">Y position of the player block on init.</param>
	public static void InitPlayer( int _x, uint _y )
	{
		// The shield needs the Shield badge equipped and fully charged, and not lost this round.
		PlayerBlock = new PlayerBlock(_x, _y, !LostShieldThisRound && IsBadgeUsable(BoostBadge.Shield));
	}

	/// <summary>
	/// Controls the player moving left, should be called with input.
	/// </summary>
	public static void MoveLeft()
	{
		move( () => World.Instance.GetBlockLeftOf( PlayerBlock ) );
	}

	/// <summary>
	/// Controls the player moving right, should be called with input.
	/// </summary>
	public static void MoveRight()
	{
		move( () => World.Instance.GetBlockRightOf( PlayerBlock ) );
	}

	#endregion

	public static bool IsBadgeUsable( BoostBadge _badge )
	{
		return CurrentBoostBadge != null && CurrentBoostBadge.Type == _badge && CurrentBoostBadge.IsFullyCharged;
	}

	private static void move( BlockGetter _getter )
	{
		// see if nothing should happen
		if( PlayerBlock == null || InElevator || PlayerBlock.TransformHandle == null )
		{
			return;
		}

		// The getter runs here only to check that a target exists. The same getter is queued and
		// called again later.
		Block toGoTo = _getter();
		if( toGoTo == null )
		{
			return;
		}

		BInputManager.Instance.AddInputToQueue( _getter );
	}
}
