using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections;

/// <summary>
/// Persistent screen fader, created on first use and kept across scene loads. Fades run on this
/// object, so StopAllCoroutines on it cancels a pending fade and its callbacks.
/// </summary>
public class BSceneManager : MonoBehaviour
{
	public delegate IEnumerator CoroutineType();

	private const float fadeTime = 0.3f;

	private static BSceneManager instance;

	/// <summary>
	/// 0 is clear, 1 is black.
	/// </summary>
	private float alpha;

	public static BSceneManager Instance
	{
		get
		{
			if (instance == null)
			{
				GameObject go = new GameObject("BSceneManager");
				DontDestroyOnLoad(go);
				instance = go.AddComponent<BSceneManager>();
			}
			return instance;
		}
	}

	public static void FadeToTitle() { fadeToScene("Title"); }
	public static void FadeToCollection() { fadeToScene("Collection"); }
	public static void FadeToStory() { fadeToScene("Story"); }

	private static void fadeToScene(string _scene)
	{
		Instance.StartFade(() => { SceneManager.LoadScene(_scene); return null; }, null);
	}

	/// <summary>
	/// Fades to black, runs _whileBlack, fades back in, then runs _after. Either may be null or
	/// return null.
	/// </summary>
	public void StartFade(CoroutineType _whileBlack, CoroutineType _after)
	{
		StartCoroutine(fade(_whileBlack, _after));
	}

	/// <summary>
	/// Fades to black and runs _after; the screen stays black.
	/// </summary>
	public void StartFadeOutOnly(CoroutineType _after)
	{
		StartCoroutine(fade(null, _after, false));
	}

	public void StartFadeInOnly()
	{
		StartCoroutine(fadeTo(0));
	}

	private IEnumerator fade(CoroutineType _whileBlack, CoroutineType _after, bool _fadeIn = true)
	{
		yield return StartCoroutine(fadeTo(1));
		yield return StartCoroutine(run(_whileBlack));
		if (_fadeIn)
		{
			yield return StartCoroutine(fadeTo(0));
		}
		yield return StartCoroutine(run(_after));
	}

	private IEnumerator run(CoroutineType _routine)
	{
		IEnumerator e = _routine == null ? null : _routine();
		if (e != null)
		{
			yield return StartCoroutine(e);
		}
	}

	private IEnumerator fadeTo(float _target)
	{
		while (alpha != _target)
		{
			alpha = Mathf.MoveTowards(alpha, _target, Time.unscaledDeltaTime / fadeTime);
			yield return null;
		}
	}
}
