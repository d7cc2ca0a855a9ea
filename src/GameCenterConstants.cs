/*
 * Holds the achievement ID strings passed to Social.ReportProgress as static read-only fields,
 * read without creating an instance. Each string has to match an achievement ID registered for the
 * game on the social platform, or its report won't update that achievement.
 */
using UnityEngine;

public class GameCenterConstants : MonoBehaviour 
{
	#region Achievements
	public static readonly string AchFirstGift = "ach_firstgift";
	public static readonly string AchFirstPrizeMachine = "ach_firstprizemachine";
	public static readonly string AchFirstSecretRoom = "ach_firstsecretroom";
	/// <summary>
	/// These four survival IDs are reported at 100 when BGameCenterManager's matching Survived flag
	/// is set.
	/// </summary>
	public static readonly string AchSurvivedSlimeSlopes = "ach_survivedslimeslopes";
	public static readonly string AchSurvivedMountFrostbite = "ach_survivedmountfrostbite";
	public static readonly string AchSurvivedTheFaceMelter = "ach_survivedthefacemelter";
	public static readonly string AchSurvivedLaserBaseX = "ach_survivedlaserbasex";
	public static readonly string AchSurvivedAll = "ach_survivedall";
	/// <summary>
	/// These collection IDs receive percentages computed from the unlocked skin, trail and badge
	/// counts.
	/// </summary>
	public static readonly string Ach1CharUnlocked = "ach_1charunlocked";
	public static readonly string Ach1TrailUnlocked = "ach_1trailunlocked";
	public static readonly string Ach1BoostUnlocked = "ach_1boostunlocked";
	public static readonly string Ach15CharsUnlocked = "ach_15charsunlocked";
	public static readonly string Ach15TrailsUnlocked = "ach_15trailsunlocked";
	public static readonly string Ach3BoostsUnlocked = "ach_3boostsunlocked";
	public static readonly string AchAllCharsUnlocked = "ach_allcharsunlocked";
	public static readonly string AchAllTrailsUnlocked = "ach_alltrailsunlocked";
	public static readonly string AchAllBoostsUnlocked = "ach_allboostsunlocked";
	public static readonly string AchEverythingUnlocked = "ach_everythingunlocked";

	#endregion
}
