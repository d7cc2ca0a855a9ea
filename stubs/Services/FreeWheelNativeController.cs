// Stand-in for the ad SDK's native Android class com.tallavex.services.FreeWheelController (and the player class
// com.unity3d.player.UnityPlayer it is handed), reached through AndroidJavaClass. No network: a request loads at
// once and an ad "plays" over a few frames. Answers reach the game on later frames, one a frame, by SendMessage to
// the object and method named in init.
using System.Collections.Generic;
using UnityEngine;

public class FreeWheelNativeController {
	public const string JavaClass = "com.tallavex.services.FreeWheelController", PlayerClass = "com.unity3d.player.UnityPlayer";
	/// <summary>The stand-in that Install registered last.</summary>
	public static FreeWheelNativeController Current { get; private set; }
	public string ObjectName, MethodName;
	/// <summary>The last setServerInfo arguments: url, network id, profile, site section, video asset id.</summary>
	public object[] ServerInfo;
	/// <summary>Answers sent so far, in order.</summary>
	public readonly List<string> Sent = new List<string>();
	readonly Queue<string> answers = new Queue<string>();
	bool ready;
	FreeWheelNativePump pump;

	/// <summary>Registers a fresh stand-in for both Java classes; done when the stand-ins load and on every Engine.Reset.</summary>
	[System.Runtime.CompilerServices.ModuleInitializer]
	internal static void Load() { Install(); Engine.OnReset += () => Install(); }
	public static FreeWheelNativeController Install() {
		Current = new FreeWheelNativeController();
		AndroidJavaClass.Register(JavaClass, Current);
		AndroidJavaClass.Register(PlayerClass, new UnityPlayerNative());
		return Current;
	}

	public void init(object activity, string objectName, string methodName) { ObjectName = objectName; MethodName = methodName; }
	public void setServerInfo(string serverURL, int networkID, string profile, string siteSection, string videoAssetID) { ServerInfo = new object[] { serverURL, networkID, profile, siteSection, videoAssetID }; }
	public void requestAds() { Answer("REQUEST_STARTED"); Answer("SLOT_LOADED"); }
	public void showAds() { ready = false; Answer("SHOW_STARTED"); Answer("SHOW_ENDED"); }
	public bool isReadyToPlayAds() => ready;

	void Answer(string message) {
		answers.Enqueue(message);
		if (pump != null) return;
		var go = new GameObject("FreeWheelNative");
		Object.DontDestroyOnLoad(go);
		pump = go.AddComponent<FreeWheelNativePump>();
		pump.Owner = this;
	}

	internal void Deliver() {
		if (answers.Count == 0) return;
		string message = answers.Dequeue();
		if (message == "SLOT_LOADED") ready = true;
		Sent.Add(message);
		GameObject target = ObjectName == null ? null : GameObject.Find(ObjectName);
		if (target != null) target.SendMessage(MethodName, message);
	}
}

/// <summary>Hands the native controller's answers to the game, one a frame.</summary>
public class FreeWheelNativePump : MonoBehaviour {
	internal FreeWheelNativeController Owner;
	void Update() { Owner?.Deliver(); }
}

/// <summary>com.unity3d.player.UnityPlayer: its static currentActivity (no activity exists headless).</summary>
public class UnityPlayerNative {
	public object currentActivity;
}
