/*
 * Saves and restores the game's persistent state with BinaryFormatter, in one file under
 * Application.persistentDataPath. The class serves as both the helper and the saved record. Save
 * copies static values from Player, ScoreManager, BAudioManager, GiftSpawner, BGameStateManager,
 * ChunkGenerator and GameNotifications into a fresh instance and serializes its private fields;
 * Load deserializes an instance and pushes the values back. A save file that does not exist or
 * cannot be read is replaced by the constructor's defaults, which are then loaded. saveLoadBlocked
 * stops Save and Load from starting while another save or load is under way.
 */
#region

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;

#endregion

/// <summary>
///     Helpers and commands for saving and loading.
/// </summary>
[Serializable]
public class SaveLoadManager
{
    /// <summary>
    /// Load calls Player.EquipBadgeIfUnlocked, which calls Save. While loading, this flag makes
    /// that Save return at once instead of rewriting the file from a half-restored state.
    /// </summary>
    private static bool saveLoadBlocked = false;

    private static string filePath
    {
        get { return Application.persistentDataPath + "/savedgame.dat"; }
    }

    /// <summary>
    /// These private fields are the whole saved form, so renaming, removing or retyping one changes
    /// which older files can be read back.
    /// </summary>
    private Trail currentTrail;
    private BoostBadge? currentBoostBadge;
    private Skin currentSkin;
    private Skin[] unlockedSkins;
    private Trail[] unlockedTrails;
    private BoostBadgeEquipable[] unlockedBadges;

    private uint coinCount;
    private uint bestScore;

    // settings
    private bool musicMuted;
    private bool sfxMuted;
    private bool allowPush;

    // notifications
    private DateTime timeSinceLastFreeGift;

    private int roundsSinceLastEarnOpportunity;
    private int roundsSinceLastReviveOpportunity;
    private int freeGiftWaitTier; //!< for scaling wait times between free gifts

    // tutorial
    private bool generateTutorial;

    // test D conversion
    private bool hasSeenAgreement;
    private bool hasSeenSponsorBadgeOverlay;
    private bool hasSeenFirstReviveOpp;
    private bool hideBuyPrizeOverlay;

    private SaveLoadManager()
    {
        this.timeSinceLastFreeGift = DateTime.UtcNow;
        // The round counters start at their thresholds, read from GiftSpawner and
        // BGameStateManager, rather than at zero.
        this.roundsSinceLastEarnOpportunity = GiftSpawner.RoundsTillEarnOpportunity;
        this.roundsSinceLastReviveOpportunity = BGameStateManager.RoundsTillReviveOpportunity;
        this.freeGiftWaitTier = 0;
        // A one-element array holds the enum's default value, so a fresh save has that one skin
        // unlocked; the trail array below works the same way. unlockedBadges stays null, and Load
        // turns it into an empty list.
        this.unlockedSkins = new Skin[1];
        this.currentSkin = Skin.Gumball;
        this.unlockedTrails = new Trail[1];
        this.currentTrail = Trail.None;
        this.generateTutorial = true;
        this.musicMuted = BAudioManager.MusicMuted;
        this.sfxMuted = BAudioManager.SfxMuted;
        this.allowPush = true;
    }

    public static void Save()
    {
        if (saveLoadBlocked)
        {
            return;
        }

        saveLoadBlocked = true;

        var bf = new BinaryFormatter();
        // File.Create truncates any existing save before the new one is written.
        var file = File.Create(filePath);

        var saveFile = new SaveLoadManager();
        saveFile.currentSkin = Player.CurrentSkin;
        // Only the badge type is stored. Load re-equips it by finding that type among the unlocked
        // badges, and null means no badge was equipped.
        saveFile.currentBoostBadge = Player.CurrentBoostBadge == null ? null : (BoostBadge?)Player.CurrentBoostBadge.Type;
        saveFile.currentTrail = Player.CurrentTrail;
        saveFile.unlockedSkins = Player.UnlockedSkins.ToArray();
        saveFile.unlockedBadges = Player.UnlockedBadges.ToArray();
        saveFile.unlockedTrails = Player.UnlockedTrails.ToArray();
        saveFile.coinCount = Player.CoinCount;
        saveFile.bestScore = ScoreManager.BestScore;
        saveFile.musicMuted = BAudioManager.MusicMuted;
        saveFile.sfxMuted = BAudioManager.SfxMuted;
        saveFile.timeSinceLastFreeGift = GiftSpawner.TimeSinceLastFreeGift;
        saveFile.roundsSinceLastEarnOpportunity = GiftSpawner.RoundsSinceLastEarnOppurtunty;
        saveFile.roundsSinceLastReviveOpportunity = BGameStateManager.RoundsSinceLastReviveOppurtunty;
        saveFile.generateTutorial = ChunkGenerator.GenerateTutorial;
        saveFile.hasSeenAgreement = Player.HasSeenAgreement;
        saveFile.hasSeenSponsorBadgeOverlay = Player.HasSeenSponsorBadgeOverlay;
        saveFile.hasSeenFirstReviveOpp = Player.HasSeenFirstReviveOpp;
        saveFile.hideBuyPrizeOverlay = Player.HideBuyPrizeOverlay;
        saveFile.freeGiftWaitTier = GiftSpawner.FreeGiftWaitTier;
        saveFile.allowPush = GameNotifications.AllowNotifications;

        bf.Serialize(file, saveFile);
        file.Close();

        saveLoadBlocked = false;
    }

    public static void SaveDefaultValues()
    {
        var bf = new BinaryFormatter();
        var file = File.Create(filePath);

        var saveFile = new SaveLoadManager();
        bf.Serialize(file, saveFile);
        file.Close();

        // Reloading pushes the just-written defaults into the game state. No guard is checked
        // here, so the failure path in Load clears saveLoadBlocked first.
        Load();
    }

    public static void Load()
    {
        if (File.Exists(filePath))
        {
            if (saveLoadBlocked)
            {
                return;
            }

            saveLoadBlocked = true;

            var bf = new BinaryFormatter();
            var file = File.Open(filePath, FileMode.Open);
            SaveLoadManager saveFile;
            try
            {
                saveFile = (SaveLoadManager) bf.Deserialize(file);
            }
            catch (SerializationException)
            {
                // A corrupt, truncated or outdated file is replaced by the defaults, as a missing one is.
                file.Close();
                saveLoadBlocked = false;
                SaveDefaultValues();
                return;
            }
            file.Close();

            // The unlocked lists are set before the equip calls below, which equip only items
            // found in them. For example, a saved skin that is not in unlockedSkins leaves
            // CurrentSkin as it was.
            Player.UnlockedSkins = saveFile.unlockedSkins == null ? new List<Skin>() : saveFile.unlockedSkins.ToList();
            Player.UnlockedBadges = saveFile.unlockedBadges == null ? new List<BoostBadgeEquipable>() : saveFile.unlockedBadges.ToList();
            Player.UnlockedTrails = saveFile.unlockedTrails == null ? new List<Trail>() : saveFile.unlockedTrails.ToList();
            Player.EquipSkinIfUnlocked(saveFile.currentSkin);
            // A null type unequips the badge. The Save call this makes is skipped because loading
            // is still blocked.
            Player.EquipBadgeIfUnlocked(saveFile.currentBoostBadge);
            Player.EquipTrailIfUnlocked(saveFile.currentTrail);
            Player.SetCoinCountFromLoad(saveFile.coinCount);
            ScoreManager.BestScore = saveFile.bestScore;
            BAudioManager.MusicMuted = saveFile.musicMuted;
            BAudioManager.SfxMuted = saveFile.sfxMuted;
            GameNotifications.AllowNotifications = saveFile.allowPush;
            GiftSpawner.TimeSinceLastFreeGift = saveFile.timeSinceLastFreeGift;
            GiftSpawner.RoundsSinceLastEarnOppurtunty = saveFile.roundsSinceLastEarnOpportunity;
            BGameStateManager.RoundsSinceLastReviveOppurtunty = saveFile.roundsSinceLastReviveOpportunity;
            ChunkGenerator.GenerateTutorial = saveFile.generateTutorial;
            Player.HasSeenAgreement = saveFile.hasSeenAgreement;
            Player.HasSeenSponsorBadgeOverlay = saveFile.hasSeenSponsorBadgeOverlay;
            Player.HasSeenFirstReviveOpp = saveFile.hasSeenFirstReviveOpp;
            Player.HideBuyPrizeOverlay = saveFile.hideBuyPrizeOverlay;
            GiftSpawner.FreeGiftWaitTier = saveFile.freeGiftWaitTier;

            saveLoadBlocked = false;
        }
        else
        {
            SaveDefaultValues();
        }
    }
}
