/*
 * Passes game progress to Unity's Social API. Start waits one second and then authenticates. After
 * a successful login, saved data is loaded through GameCenterSaveLoadManager and the earned
 * achievements and collection percentages are reported again. Static flags record which
 * environments were survived, and which were seen in the current streak. CheckEnvStreakBools
 * grants the all-environments achievement once all four have been seen, and ResetEnvStreakBools
 * clears the seen flags. Reports go through ReportProgress or ReportScore, whose callbacks log
 * unless BDebugCallback.HideSDKLogs is set.
 */
using UnityEngine;
using System.Collections;
using System;

public class BGameCenterManager : MonoBehaviour 
{
	/// <summary>
	/// The four Seen flags track environments visited in the current streak; the Survived flags
	/// below are replayed as completed achievements at boot.
	/// </summary>
	public static bool GrassSeen = false;
	public static bool IceSeen = false;
	public static bool LavaSeen = false;
	public static bool SpaceSeen = false;
	public static bool SurvivedGrass = false;
	public static bool SurvivedIce = false;
	public static bool SurvivedLava = false;
	public static bool SurvivedSpace = false;
	public static bool SurvivedAll = false;

	
	#region UnityMessages
	IEnumerator Start () 
    {
        yield return new WaitForSeconds(1f);
        AuthenticateGCUser();
    }
	#endregion

    #region CustomFunctions
    /// <summary>
    /// It sends 100% for each environment achievement whose flag is set, then recomputes every
    /// collection percentage from the current unlock lists.
    /// </summary>
    static void sendAchievementProgressOnBootUp()
    {
		if (SurvivedGrass)
		{
			ReportProgress(GameCenterConstants.AchSurvivedSlimeSlopes, 100);
		}

		if (SurvivedIce)
		{
			ReportProgress(GameCenterConstants.AchSurvivedMountFrostbite, 100);
		}

		if (SurvivedLava)
		{
			ReportProgress(GameCenterConstants.AchSurvivedTheFaceMelter, 100);
		}

		if (SurvivedSpace)
		{
			ReportProgress(GameCenterConstants.AchSurvivedLaserBaseX, 100);
		}

		if (SurvivedAll)
		{
			ReportProgress(GameCenterConstants.AchSurvivedAll, 100);
		}

        CheckCharAchievements();
        CheckTrailAchievements();
        CheckBoostAchievements();
        CheckAllCollectionAchievements();
    }

    static void ProcessAuthentication(bool success)
    {
        if (success)
        {
            if (!BDebugCallback.HideSDKLogs)
                Debug.Log("Authenticated social platform as: " + Social.Active);
            // Load runs before the boot-up report, which reads the static flags and the Player
            // unlock lists.
            GameCenterSaveLoadManager.Load();
            sendAchievementProgressOnBootUp();
        }
        else
        {
            if (!BDebugCallback.HideSDKLogs)
                Debug.Log("Failed to authenticate");
        }
    }

    /// <summary>
    /// Callback passed to Social.ReportScore in ReportScore.
    /// </summary>
    static void ProcessScoreReported(bool _result)
    {
        if (_result)
        {
            if (!BDebugCallback.HideSDKLogs)
                Debug.Log("Achievement progress submission successful");
        }
        else
        {
            if (!BDebugCallback.HideSDKLogs)
                Debug.Log("Achievement progress submission failed");
        }
    }

    /// <summary>
    /// Callback passed to Social.ReportProgress in ReportProgress.
    /// </summary>
    static void ProcessProgressReported(bool _result)
    {
        if (_result)
        {
            if (!BDebugCallback.HideSDKLogs)
                Debug.Log("Score submission successful");
        }
        else
        {
            if (!BDebugCallback.HideSDKLogs)
                Debug.Log("Score submission failed");
        }
    }

    public static void ReportScore()
    {
            if (!BDebugCallback.HideSDKLogs)
                Debug.Log("High Score reported");
            // It reports ScoreManager.BestScore to the leaderboard id "highscore"; the result
            // arrives asynchronously in ProcessScoreReported.
            Social.ReportScore(ScoreManager.BestScore, "highscore", ProcessScoreReported);
    }

    /// <summary>
    /// _progress is a percentage, and the default of 100 marks the achievement complete.
    /// </summary>
    public static void ReportProgress(string _achid, double _progress = 100)
    {
        if (!BDebugCallback.HideSDKLogs)
            Debug.Log("Progress of " + _achid + " reported at " + _progress);
        Social.ReportProgress(_achid, _progress, ProcessProgressReported);
    }

    public static void CheckCharAchievements()
    {
        double val = Player.UnlockedSkins.Count;
        // The single-character achievement needs at least two unlocked skins.
        if (val >= 2)
            ReportProgress(GameCenterConstants.Ach1CharUnlocked, 100);
        // For example, 5 unlocked skins with 20 Skin values report 33.3 for the 15-character
        // achievement and 25 for the all-characters one.
        ReportProgress(GameCenterConstants.Ach15CharsUnlocked, (val / 15) * 100);
        ReportProgress(GameCenterConstants.AchAllCharsUnlocked, (val / Enum.GetNames(typeof(Skin)).Length) * 100);
    }

    public static void CheckTrailAchievements()
    {
        // Subtracting one for the blank trail means that any one real trail makes the 1-trail
        // report 100.
        double val = Player.UnlockedTrails.Count - 1; // don't count the blank trail
        ReportProgress(GameCenterConstants.Ach1TrailUnlocked, (val / 1) * 100);
        ReportProgress(GameCenterConstants.Ach15TrailsUnlocked, (val / 15) * 100);
        // The denominator also leaves out the blank trail, so the all-trails target counts only
        // real trails.
        ReportProgress(GameCenterConstants.AchAllTrailsUnlocked, (val / (Enum.GetNames(typeof(Trail)).Length - 1)) * 100);
    }

    public static void CheckBoostAchievements()
    {
        double val = Player.UnlockedBadges.Count;
        ReportProgress(GameCenterConstants.Ach1BoostUnlocked, (val / 1) * 100);
        ReportProgress(GameCenterConstants.Ach3BoostsUnlocked, (val / 3) * 100);
        ReportProgress(GameCenterConstants.AchAllBoostsUnlocked, (val / Enum.GetNames(typeof(BoostBadge)).Length) * 100);
    }

    public static void CheckAllCollectionAchievements()
    {
        double valueChar = Player.UnlockedSkins.Count;
        double valueTrail = Player.UnlockedTrails.Count - 1; // don't count the blank trail
        double valueBoost = Player.UnlockedBadges.Count;
        double valueTotal = valueChar + valueTrail + valueBoost;
        // The maximum mirrors the numerator, with the blank trail removed; for example, 20 skins,
        // 11 trails and 4 badges give 34, and 5 + 3 + 1 unlocked gives 26.5%.
        double maxTotal = Enum.GetNames(typeof(Skin)).Length + Enum.GetNames(typeof(Trail)).Length - 1 + Enum.GetNames(typeof(BoostBadge)).Length;
        ReportProgress(GameCenterConstants.AchEverythingUnlocked, (valueTotal / maxTotal) * 100);
    }

    public static bool CheckEnvStreakBools()
    {
        // The !SurvivedAll guard reports the achievement once and then sets the flag, so later
        // calls return false until that flag is cleared elsewhere.
        if (!SurvivedAll && GrassSeen && IceSeen && LavaSeen && SpaceSeen)
        {
            ReportProgress(GameCenterConstants.AchSurvivedAll, 100);
            SurvivedAll = true;
			return true;
        }
		return false;

    }

    /// <summary>
    /// Only the streak flags are cleared; the Survived flags keep their values.
    /// </summary>
    public static void ResetEnvStreakBools()
    {
        GrassSeen = false;
        IceSeen = false;
        LavaSeen = false;
        SpaceSeen = false;
    }

    public static void AuthenticateGCUser()
    {
        // Authentication runs asynchronously; its result is handled in ProcessAuthentication.
        Social.localUser.Authenticate(ProcessAuthentication);
    }
	#endregion
}
