// Stand-in for the Unity engine (UnityEngine.Application, RuntimePlatform, NetworkReachability, Screen): an iPhone-like player of 1152x2048; URL opening and quitting are recorded.
using System.IO;

namespace UnityEngine {
	public enum RuntimePlatform { IPhonePlayer = 8, Android = 11 }
	public enum NetworkReachability { NotReachable = 0, ReachableViaCarrierDataNetwork = 1, ReachableViaLocalAreaNetwork = 2 }

	public static class Application {
		static string dataPath;
		/// <summary>Settable here; default the folder "save" beside the program. Created when read. Kept by Engine.Reset.</summary>
		public static string persistentDataPath {
			get { var p = dataPath ?? Path.Combine(System.AppContext.BaseDirectory, "save"); Directory.CreateDirectory(p); return p; }
			set => dataPath = value;
		}
		/// <summary>"StreamingAssets" beside the Resources folder.</summary>
		public static string streamingAssetsPath => Path.Combine(Path.GetDirectoryName(Path.GetFullPath(Engine.ResourcesRoot ?? "Resources").TrimEnd('/', '\\')), "StreamingAssets");
		public static RuntimePlatform platform => RuntimePlatform.IPhonePlayer;
		/// <summary>Settable here; NotReachable after Reset (no real network).</summary>
		public static NetworkReachability internetReachability { get; set; }

		/// <summary>Stand-in records: the last URL opened, and whether Quit was called.</summary>
		public static string LastOpenedURL;
		public static bool QuitCalled;
		public static void OpenURL(string url) { LastOpenedURL = url; }
		public static void Quit() { QuitCalled = true; }

		internal static void Reset() { LastOpenedURL = null; QuitCalled = false; internetReachability = NetworkReachability.NotReachable; }
	}

	public static class Screen {
		public static int width => 1152;
		public static int height => 2048;
	}
}
