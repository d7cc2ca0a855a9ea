using UnityEngine;
using System.Collections.Generic;
using System;

/// <summary>
/// Free wheel controller. Handles all communication between unity and the FW plugins
/// </summary>
public class FreeWheelController : MonoBehaviour 
{	
	// the ads that can be called.
	private enum FreeWheelAdType
	{
		PREROLL,
		LOADING
	};
	
	// What FW Server to use
	public enum FreeWheelServer
	{
		DEMO,
		PRODUCTION
	};
	
	// FreeWheel production configuration
	private const string FW_PROD_URL = "bea4.v.fwmrm.net";
	private const int FW_PROD_NETWORK_ID = 0; // YOUR_FREEWHEEL_NETWORK_ID
	private const string FW_PROD_PROFILE = "YOUR_FREEWHEEL_PROFILE";
	private const string FW_PROD_ASSET_ID = "toon-dummy-ros";
	
	// FreeWheel demo configuration
	private const string FW_DEMO_URL = "http://demo.v.fwmrm.net";
	private const int FW_DEMO_NETWORK_ID = 42015;
	private const string FW_DEMO_PROFILE = "fw_tutorial_android";
	private const string FW_DEMO_SITE_SECTION_PREROLL = "fw_tutorial_android";
	private const string FW_DEMO_SITE_SECTION_LOADING = "fw_tutorial_android";
	private const string FW_DEMO_ASSET_ID = "fw_simple_tutorial_asset";					
	
	public FreeWheelServer server;
	
	public string iOSProductionPrerollID;
	public string iOSProductionLoadingID;
	public string androidProductionPrerollID;
	public string androidProductionLoadingID;
	
	private string fw_preroll;
	private string fw_loading;	
	
	public static FreeWheelController instance = null;
	
	private void Awake()
	{
		// be prepared to handle multiple instances of this class, allow only instance to exit only at a time
		if (instance == null) 
		{
			instance = this;
		} 
		else if (instance != this) 
		{
			// A duplicate destroys itself and skips the init below, so the native callback stays
			// on the first instance.
			Destroy(gameObject);
			return;
		}
		
		// pull the premotion and wakeup ad profile IDs based on the platform we are currently in.
		SetProfileIDs();
	
		// init FreeWheel plugin	
		FreeWheel.Init(this.gameObject.name,"OnFreeWheelMessage");
		
		// set the server information	
		if (server.Equals(FreeWheelServer.DEMO))
			FreeWheel.SetServerInfo(FW_DEMO_URL, FW_DEMO_NETWORK_ID, FW_DEMO_PROFILE, FW_DEMO_SITE_SECTION_PREROLL, FW_DEMO_ASSET_ID);
		else if (server.Equals(FreeWheelServer.PRODUCTION))
			FreeWheel.SetServerInfo(FW_PROD_URL, FW_PROD_NETWORK_ID, FW_PROD_PROFILE, fw_preroll, FW_PROD_ASSET_ID);
	}

	// Callback from fw plugin
	public void OnFreeWheelMessage (string msg)
	{
		if(!BDebugCallback.HideSDKLogs)
			Debug.Log("FW: callback: " + msg);
		// Show-ended, request-failed and error all resume the waiting screen the same way, so a
		// failed ad never leaves revive, results or loading stuck.
		switch(msg)
		{
		case FreeWheel.kShowStarted:
			if(BGameStateManager.CurrentGameState == GameState.Loading)
			{
				FindObjectOfType<BBootupFlowManager>().OnLoadingAdStarted();
			}
			break;
		case FreeWheel.kShowEnded:
			if(BGameStateManager.CurrentGameState == GameState.Purgatory)
			{
				FindObjectOfType<BReviveCallback>().OnAdWatched();
			}
			else if(BGameStateManager.CurrentGameState == GameState.GameOver)
			{
				FindObjectOfType<BResultsCallback>().OnAdWatched();
			}
			else if(BGameStateManager.CurrentGameState == GameState.Loading)
			{
				FindObjectOfType<BBootupFlowManager>().OnLoadingAdWatched();
			}
			break;
		case FreeWheel.kRequestStarted:
			
			break;
		case FreeWheel.kRequestEnded:
			
			break;
		case FreeWheel.kRequestFailed:
			if(BGameStateManager.CurrentGameState == GameState.Purgatory)
			{
				FindObjectOfType<BReviveCallback>().OnAdWatched();
			}
			else if(BGameStateManager.CurrentGameState == GameState.GameOver)
			{
				FindObjectOfType<BResultsCallback>().OnAdWatched();
			}
			else if(BGameStateManager.CurrentGameState == GameState.Loading)
			{
				FindObjectOfType<BBootupFlowManager>().OnLoadingAdWatched();
			}
			break;
		// A loaded slot plays at once; there is no gap between load and show.
		case FreeWheel.kSlotLoaded:			
			FreeWheel.ShowAds();
			break;
		case FreeWheel.kError:
			if(BGameStateManager.CurrentGameState == GameState.Purgatory)
			{
				FindObjectOfType<BReviveCallback>().OnAdWatched();
			}
			else if(BGameStateManager.CurrentGameState == GameState.GameOver)
			{
				FindObjectOfType<BResultsCallback>().OnAdWatched();
			}
			else if(BGameStateManager.CurrentGameState == GameState.Loading)
			{
				FindObjectOfType<BBootupFlowManager>().OnLoadingAdWatched();
			}
			break;
		default:
			// Any new event string from the plugin lands here until given its own case.
			Debug.LogError("Unknown FreeWheel callback: " + msg);
			break;
		}
	}
	
	/// <summary>
	/// Calls the loading ad.
	/// </summary>
	public void RequestLoadingAd()
	{
		// A slot already loaded is shown as is, even if it was fetched for the other ad type.
		if(FreeWheel.IsReadyToPlayAds())
		{
			FreeWheel.ShowAds();		
			return;
		}
		if (server.Equals(FreeWheelServer.DEMO))
			FreeWheel.SetServerInfo(FW_DEMO_URL, FW_DEMO_NETWORK_ID, FW_DEMO_PROFILE, FW_DEMO_SITE_SECTION_LOADING, FW_DEMO_ASSET_ID);
		else if (server.Equals(FreeWheelServer.PRODUCTION))
			FreeWheel.SetServerInfo(FW_PROD_URL, FW_PROD_NETWORK_ID, FW_PROD_PROFILE, fw_loading, FW_PROD_ASSET_ID);
		
		// The site section is set just before each request because preroll and loading share one
		// plugin configuration.
		FreeWheel.RequestAds();	
	}
	
	/// <summary>
	/// Calls the premotion ad.
	/// </summary>
	public void RequestPrerollAd()
	{
		if(FreeWheel.IsReadyToPlayAds())
		{
			FreeWheel.ShowAds();		
			return;
		}
		
		if (server.Equals(FreeWheelServer.DEMO))
			FreeWheel.SetServerInfo(FW_DEMO_URL, FW_DEMO_NETWORK_ID, FW_DEMO_PROFILE, FW_DEMO_SITE_SECTION_PREROLL, FW_DEMO_ASSET_ID);
		else if (server.Equals(FreeWheelServer.PRODUCTION))
			FreeWheel.SetServerInfo(FW_PROD_URL, FW_PROD_NETWORK_ID, FW_PROD_PROFILE, fw_preroll, FW_PROD_ASSET_ID);
		
		FreeWheel.RequestAds();	
	}
	
	/// <summary>
	/// Sets the profile IDs.
	/// </summary>
	private void SetProfileIDs()
	{		
		// Only the Android IDs are used; the iOS fields are never read.
		fw_preroll = androidProductionPrerollID;
		fw_loading = androidProductionLoadingID;
	}
}
