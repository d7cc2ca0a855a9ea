// Stand-in for the analytics service the game reports to (through BUpsightManager): records each event name, sends nothing.
using System.Collections.Generic;

public static class AnalyticsRecorder {
	public static readonly List<string> Events = new List<string>();
	static AnalyticsRecorder() { UnityEngine.Engine.OnReset += Events.Clear; }
	public static void RecordEvent(string name) => Events.Add(name);
}
