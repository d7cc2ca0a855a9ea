// Stand-in for the 2D Toolkit plug-in (tk2dSpriteAnimator, tk2dSpriteAnimationClip, tk2dSpriteAnimationFrame):
// clips are blank placeholders (no art) with a frame count; the playing clip's time advances over the stepped frames.
using System.Collections.Generic;
using UnityEngine;

public class tk2dSpriteAnimator : MonoBehaviour {
	/// <summary>Clip names the prefab lists; the first is the default clip.</summary>
	public string[] clipNames;
	/// <summary>Frame counts of those clips, in the same order (8 where none is given).</summary>
	public int[] clipFrames;
	List<tk2dSpriteAnimationClip> clips;
	tk2dSpriteAnimationClip current;
	float clipTime;

	List<tk2dSpriteAnimationClip> Clips {
		get {
			if (clips == null) {
				clips = new List<tk2dSpriteAnimationClip>();
				for (int i = 0; clipNames != null && i < clipNames.Length; i++)
					clips.Add(Make(clipNames[i], clipFrames != null && i < clipFrames.Length ? clipFrames[i] : 8));
			}
			return clips;
		}
	}
	static tk2dSpriteAnimationClip Make(string name, int frames) => new tk2dSpriteAnimationClip { name = name, fps = 12f, frames = new tk2dSpriteAnimationFrame[frames] };

	/// <summary>A clip asked for by a name the prefab does not list is made on the spot.</summary>
	public tk2dSpriteAnimationClip GetClipByName(string name) {
		var c = Clips.Find(x => x.name == name);
		if (c == null) Clips.Add(c = Make(name, 8));
		return c;
	}
	public tk2dSpriteAnimationClip DefaultClip => Clips.Count > 0 ? Clips[0] : GetClipByName("Default");
	public tk2dSpriteAnimationClip CurrentClip => current;
	public float ClipTimeSeconds => clipTime;
	public int CurrentFrame => current == null || current.frames.Length == 0 ? 0 : (int)(clipTime * current.fps) % current.frames.Length;

	public void Play(string name) { current = GetClipByName(name); clipTime = 0f; }
	public void PlayFrom(float clipStartTime) { if (current == null) current = DefaultClip; clipTime = clipStartTime; }
	public void SetFrame(int frame) { if (current == null) current = DefaultClip; clipTime = current.fps > 0f ? frame / current.fps : 0f; }

	void Update() { if (current != null) clipTime += Time.deltaTime; }
}

public class tk2dSpriteAnimationClip {
	public string name;
	public float fps;
	public tk2dSpriteAnimationFrame[] frames;
}

public class tk2dSpriteAnimationFrame { }
