/*
 * Static bridge to a native ad controller through Unity's Java interop. Init stores the current
 * activity and the controller class, then passes the activity with the name of a message object
 * and method for callbacks. The other methods call static methods on the stored class, so Init
 * must run first. The constants are the message strings the callback receives.
 */
using UnityEngine;

public static class FreeWheel
{
	public const string kRequestStarted = "REQUEST_STARTED";
	public const string kRequestEnded = "REQUEST_ENDED";
	public const string kRequestFailed = "REQUEST_FAILED";
	public const string kShowStarted = "SHOW_STARTED";
	public const string kSlotLoaded = "SLOT_LOADED";
	public const string kShowEnded = "SHOW_ENDED";
	public const string kError = "ERROR";
	
	private static AndroidJavaClass freeWheel;
	private static AndroidJavaObject unityActivity;
	
	public static void Init(string freeWheelMessageObject="", string freeWheelMessageCallback="")
	{
		// Get reference to current Activity from Java - very important step!!
		AndroidJavaClass activityClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		unityActivity = activityClass.GetStatic<AndroidJavaObject>("currentActivity");
		
		if(!BDebugCallback.HideSDKLogs)
			Debug.Log("FW: Calling Init from Unity");
		freeWheel = new AndroidJavaClass("com.tallavex.services.FreeWheelController");			
		freeWheel.CallStatic("init", new object[] { unityActivity, freeWheelMessageObject, freeWheelMessageCallback });
	}
	
	
	public static void RequestAds()
	{
		if(!BDebugCallback.HideSDKLogs)
			Debug.Log("FW: Calling RequestAds from Unity");
		// Starts a new ad request; the outcome arrives later as one of the message constants.
		freeWheel.CallStatic("requestAds");
	}
	
	public static void ShowAds()
	{
		if(!BDebugCallback.HideSDKLogs)
			Debug.Log("FW: Calling ShowAds from Unity");
		freeWheel.CallStatic("showAds");
	}

	public static bool IsReadyToPlayAds()
	{
		// Lets callers show an ad that is already loaded instead of requesting it again.
		return freeWheel.CallStatic<bool>("isReadyToPlayAds");
	}
	
	public static void SetServerInfo(string serverURL, int networkID, string profile, string siteSection, string videoAssetID)
	{
		if(!BDebugCallback.HideSDKLogs)
			Debug.Log(string.Format("FW: Calling setServerInfo from Unity ({0}. {1}, {2}, {3}, {4})", serverURL, networkID, profile, siteSection, videoAssetID));
		freeWheel.CallStatic("setServerInfo", new object[]{ serverURL, networkID, profile, siteSection, videoAssetID});
	}
}
