// Stand-in for the UniWebView plug-in (UniWebView, UniWebViewEdgeInsets, UniWebViewTransitionEdge, UniWebViewHelper):
// a web view with no network. Load answers OnLoadComplete on a later frame: an existing local file:// page loads,
// any other address fails with an error message.
using System.IO;
using UnityEngine;

public class UniWebView : MonoBehaviour {
	public delegate void LoadCompleteDelegate(UniWebView webView, bool success, string errorMessage);
	public event LoadCompleteDelegate OnLoadComplete;
	public string url;
	public UniWebViewEdgeInsets insets;
	/// <summary>Shown and not hidden since.</summary>
	public bool Visible { get; private set; }
	bool loading;

	public void SetShowSpinnerWhenLoading(bool show) { }
	public void CleanCache() { }
	public void Load() { loading = true; }
	public void Show() { Visible = true; }
	public void Hide(bool fade, UniWebViewTransitionEdge direction, float duration) { Visible = false; }

	void Update() {
		if (!loading) return;
		loading = false;
		string file = url != null && url.StartsWith("file://") ? url.Substring(7).Split('#')[0] : null;
		bool ok = file != null && File.Exists(file);
		OnLoadComplete?.Invoke(this, ok, ok ? null : file == null ? "No network connection: " + url : "File not found: " + file);
	}
}

public class UniWebViewEdgeInsets {
	public int top, left, bottom, right;
	public UniWebViewEdgeInsets(int top, int left, int bottom, int right) { this.top = top; this.left = left; this.bottom = bottom; this.right = right; }
}

public enum UniWebViewTransitionEdge { None, Top, Left, Bottom, Right }

public static class UniWebViewHelper {
	/// <summary>A file:// address of a file under Application.streamingAssetsPath.</summary>
	public static string streamingAssetURLForPath(string path) => "file://" + Path.Combine(Application.streamingAssetsPath, path);
}
