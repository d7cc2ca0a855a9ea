/*
 * Each Call method records one fixed event name through AnalyticsRecorder. The object holding
 * these methods is built lazily by Instance.
 */
using UnityEngine;

/// <summary>
/// Sends the game's analytics events; created on first use and kept across scene loads.
/// </summary>
public class BUpsightManager : MonoBehaviour
{
	private static BUpsightManager instance;

	public static BUpsightManager Instance
	{
		get
		{
			// A destroyed instance also compares equal to null under Unity's overloaded ==. In
			// that case a new holder object is built.
			if (instance == null)
			{
				GameObject go = new GameObject("BUpsightManager");
				DontDestroyOnLoad(go);
				instance = go.AddComponent<BUpsightManager>();
			}
			return instance;
		}
	}

	public void CallTitleScreenEvent() { AnalyticsRecorder.RecordEvent("title_screen"); }
	public void CallPlayEvent() { AnalyticsRecorder.RecordEvent("play"); }
	public void CallOptionsEvent() { AnalyticsRecorder.RecordEvent("options"); }
	public void CallMoreGamesEvent() { AnalyticsRecorder.RecordEvent("more_games"); }
	public void CallPrivacyEvent() { AnalyticsRecorder.RecordEvent("privacy"); }
	public void CallGameCenterEvent() { AnalyticsRecorder.RecordEvent("game_center"); }
}
