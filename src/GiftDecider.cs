/*
 * Works out which badges, trails and skins the player has not yet unlocked, and picks one of them
 * at random. Each Remaining property takes every value of its enum and removes the values found in
 * the player's unlocked lists; badges are matched by their Type. The UnlockRandom methods return a
 * choice with equal odds for each remaining value, but record nothing themselves.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class GiftDecider {
  public static bool AnyBadgesRemaining {
    get {
      return RemainingBadges.Any();
    }
  }

  public static IEnumerable<BoostBadge> RemainingBadges {
    get {
      // Except also drops duplicates, so each remaining badge appears only once.
      return EnumUtil.GetValues<BoostBadge>().Except(Player.UnlockedBadges.Select(bb => bb.Type));
    }
  }

  public static BoostBadge UnlockRandomBadge() {
    BoostBadge[] remainingBadges = RemainingBadges.ToArray();

    // With no badges remaining, the array is empty and indexing it throws, so check
    // AnyBadgesRemaining first.
    return remainingBadges[Random.Range(0, remainingBadges.Length)];
  }

  public static bool AnyTrailsRemaining {
    get {
      return RemainingTrails.Any();
    }
  }

  public static IEnumerable<Trail> RemainingTrails {
    get {
      return EnumUtil.GetValues<Trail>().Except(Player.UnlockedTrails);
    }
  }

  public static Trail UnlockRandomTrail() {
    Trail[] remainingTrails = RemainingTrails.ToArray();

    // Same precondition as for badges: check AnyTrailsRemaining before calling.
    return remainingTrails[Random.Range(0, remainingTrails.Length)];
  }

  public static bool AnySkinsRemaining {
    get {
      return RemainingSkins.Any();
    }
  }

  public static IEnumerable<Skin> RemainingSkins {
    get {
      return EnumUtil.GetValues<Skin>().Except(Player.UnlockedSkins);
    }
  }

  public static Skin UnlockRandomSkin() {
    Skin[] remainingSkins = RemainingSkins.ToArray();

    return remainingSkins[Random.Range(0, remainingSkins.Length)];
  }
}
