/*
 * Decides when gifts come and what they contain. Each call to ResetTimeSinceLastFreeGift raises a
 * free-gift wait tier toward the last index of HoursTillFreeGift; after the tier has sat at that
 * cap for seven hours, it drops back to 1. A separate counter of rounds until an earn opportunity
 * counts down to zero and is reseeded at random. The GetItemFor methods build tables of weights,
 * setting the badge, skin or trail weight to zero when GiftDecider reports none left, and then
 * pick one entry by a cumulative weighted roll. Every change to this state is saved through
 * SaveLoadManager.Save.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class GiftSpawner {
  public enum GiftItem {
    Coin15,
    Coin50,
    Coin100,
    Coin200,
    Badge,
    Skin,
    Trail
  }

  public const int RoundsTillEarnOpportunity = 4;

  /// <summary>
  /// The clamp below keeps FreeGiftWaitTier between 0 and 6, which are the seven indices of this
  /// array.
  /// </summary>
  public static readonly TimeSpan[] HoursTillFreeGift = {
    new TimeSpan(0, 0, 0, 0),      // 0 minutes
		new TimeSpan(0, 0, 2, 0),      // 2 minutes
		new TimeSpan(0, 0, 5, 0),      // 5 minutes
		new TimeSpan(0, 0, 30, 0),     // 30 minutes
		new TimeSpan(0, 1, 0, 0),      // 1 hour
		new TimeSpan(0, 3, 0, 0),      // 3 hours
		new TimeSpan(0, 6, 0, 0)       // 6 hours
	};

  public static int FreeGiftWaitTier = 0;

  public static DateTime TimeSinceLastFreeGift { get; set; }

  public static void ResetTimeSinceLastFreeGift() {
    // Length - 2 is 5, and the tier is about to become 6, the cap, so the moment it reaches the
    // cap is recorded here.
    if (FreeGiftWaitTier == GiftSpawner.HoursTillFreeGift.Length - 2) {
      // the plus two is only here because we add one to the tier below right away - sorry.
      TimeSinceFreeGiftTierCapped = DateTime.UtcNow;
    }

    FreeGiftWaitTier = Mathf.Clamp(FreeGiftWaitTier + 1, 0, GiftSpawner.HoursTillFreeGift.Length - 1);

    // we pretty much want this to always reset the tier if greater than seven hours (minus one for the wait tier loop below)
    // doing it this way allows gifts to still spawn if the player hasn't launched the game in months
    if (FreeGiftWaitTier == GiftSpawner.HoursTillFreeGift.Length - 1 && DateTime.UtcNow - TimeSinceFreeGiftTierCapped >= TimeTilResetFreeGiftWaitTier) {
      FreeGiftWaitTier = 1;
    }

    TimeSinceLastFreeGift = DateTime.UtcNow;

    SaveLoadManager.Save();
  }

  /// <summary>
  /// Measured from the moment the tier first reached the cap, not from the last gift.
  /// </summary>
  static readonly TimeSpan TimeTilResetFreeGiftWaitTier = new TimeSpan(7, 0, 0);
  static DateTime TimeSinceFreeGiftTierCapped { get; set; }

  public static int RoundsSinceLastEarnOppurtunty { get; set; }

  public static int DecrementRoundsSinceLastEarnOpportunity() {
    // The upper bound shrinks along with the counter, so a value of 3 becomes 2, and the result
    // never goes below 0.
    RoundsSinceLastEarnOppurtunty = Mathf.Clamp(RoundsSinceLastEarnOppurtunty - 1, 0, RoundsSinceLastEarnOppurtunty - 1);

    SaveLoadManager.Save();

    return RoundsSinceLastEarnOppurtunty;
  }

  public static void ResetRoundsSinceLastEarnOpportunity() {
    // The integer Range excludes its upper bound, so the counter restarts at 1, 2 or 3.
    RoundsSinceLastEarnOppurtunty = UnityEngine.Random.Range(1, GiftSpawner.RoundsTillEarnOpportunity);

    SaveLoadManager.Save();
  }

  private static GiftItem getRandomItemFromChance(IDictionary<GiftItem, float> _chances) {
    float total = 0;
    // The float Range includes both of its ends, so the roll lies between 0 and the sum of all the
    // weights.
    float randomResult = UnityEngine.Random.Range(0, _chances.Sum(kv => kv.Value));

    // Keeps a running total and returns the first key whose cumulative weight reaches the roll. If
    // the entries are visited in the order they were added, then for the free-gift table (0, 0.3,
    // 0.4, 0.15, 0.15) a roll of 0.5 passes 0.3, stops at 0.7, and gives Coin100.
    foreach (KeyValuePair<GiftItem, float> chanceItem in _chances) {
      total += chanceItem.Value;

      if (randomResult <= total) {
        return chanceItem.Key;
      }
    }

    // An empty table has nothing to walk through and ends here.
    throw new Exception("Something went horribly awry - couldn't find an item to yeild");
  }

  public static GiftItem GetItemForFreeGift() {
		Dictionary<GiftItem, float> chances = new Dictionary<GiftItem, float>();

		chances.Add(GiftItem.Coin15, 0.0f);
		chances.Add(GiftItem.Coin50, 0.3f);
		chances.Add(GiftItem.Coin100, 0.4f);
		chances.Add(GiftItem.Coin200, 0.15f);
		// Once every trail is unlocked, the trail weight drops to zero, which lowers the sum
		// instead of leaving a gap in the range.
		chances.Add(GiftItem.Trail, GiftDecider.AnyTrailsRemaining ? 0.15f : 0.0f);

		return getRandomItemFromChance(chances);
	}

  public static GiftItem GetItemForWinAPrizeGift() {
    Dictionary<GiftItem, float> chances = new Dictionary<GiftItem, float>();

    chances.Add(GiftItem.Skin, GiftDecider.AnySkinsRemaining ? 0.55f : 0.0f);
    chances.Add(GiftItem.Trail, GiftDecider.AnyTrailsRemaining ? 0.4f : 0.0f);
    chances.Add(GiftItem.Badge, GiftDecider.AnyBadgesRemaining ? 0.05f : 0.0f);

    return getRandomItemFromChance(chances);
  }

  /// <summary>
  /// When _giveCoins is true, only coins can be picked; otherwise the choice is among skins, trails
  /// and a rare badge, each set to zero when none remain.
  /// </summary>
  public static GiftItem GetItemForEarnGift(bool _giveCoins) {
    if (_giveCoins) {
      Dictionary<GiftItem, float> chances = new Dictionary<GiftItem, float>();

      chances.Add(GiftItem.Coin100, 0.8f);
      chances.Add(GiftItem.Coin200, 0.2f);

      return getRandomItemFromChance(chances);
    }

    Dictionary<GiftItem, float> otherChances = new Dictionary<GiftItem, float>();

    otherChances.Add(GiftItem.Skin, GiftDecider.AnySkinsRemaining ? 0.4f : 0.0f);
    otherChances.Add(GiftItem.Trail, GiftDecider.AnyTrailsRemaining ? 0.55f : 0.0f);
    otherChances.Add(GiftItem.Badge, GiftDecider.AnyBadgesRemaining ? 0.05f : 0.0f);

    return getRandomItemFromChance(otherChances);
  }
}
