/*
 * Plays music, ambience and sound effects. Each one gets its own AudioSource on a new child of one
 * lazily found or created manager object. Every source carries a BAudioType, so the static
 * MusicMuted and SfxMuted flags can be applied by type to sources that already exist and to each
 * new one. Music reuses one intro source and one looping source across songs, and the loop is
 * scheduled on the DSP clock to start partway through the intro. One-shot effects destroy
 * themselves after their clip length.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

public class BAudioManager : MonoBehaviour {

	// SINGLETON
	private static BAudioManager instance;
	/// <summary>
	/// Finds the object tagged GameManager, or creates one with that tag, then reuses its
	/// BAudioManager or adds one. OnDestroy clears the cache, so the next access searches again.
	/// </summary>
	public static BAudioManager Instance
	{
		get
		{
			if (instance == null)
			{
				GameObject gameManager = GameObject.FindWithTag("GameManager");
				BAudioManager gameManagerScript = null;
				if (gameManager == null)
				{
					// Add GameManager
					gameManager = new GameObject("GameManager");
					gameManager.tag = "GameManager";
				}	
				// Add AudioManager component
				gameManagerScript = gameManager.GetComponent<BAudioManager>();
				if (gameManagerScript == null)
				{
					gameManagerScript = gameManager.AddComponent<BAudioManager>();
				}					
				// Assign as singleton instance
				instance = gameManagerScript;
			}
			return instance;
		}
	}

	public AudioClip TitleSong;
	public AudioClip CollectionSong;
	public AudioClip ResultsSong;

	public AudioClip[] MoveSoundsDefault;
	public AudioClip[] MoveSoundsWhoosh;
	public AudioClip[] BreakSoundsBlock;
	public AudioClip[] BreakSoundsCrystal;
	public AudioClip BreakSoundCrate;
	public AudioClip ElevatorBurstSound;
	public AudioClip MenuWhooshIn;
	public AudioClip MenuWhooshOut;

	public static bool MusicMuted;
	public static bool SfxMuted;

	/// <summary>
	/// Fractions of an intro's length in the form PlayMusic takes as _introPercentToStartLoop: a 10
	/// s Grass intro gives 10 × 0.85 = 8.5 s before the loop starts, and Secret's 0 starts the loop
	/// at once.
	/// </summary>
	public static readonly Dictionary<GameEnvironment, float> GameplaySongIntroPercents = new Dictionary<GameEnvironment, float> {
		{
			GameEnvironment.Grass,
			0.85f
		},
		{
			GameEnvironment.Ice,
			0.825f
		},
		{
			GameEnvironment.Lava,
			0.82f
		},
		{
			GameEnvironment.Space,
			0.875f
		},
		{
			GameEnvironment.Secret,
			0f
		}
	};

	/// <summary>
	/// Unity's overloaded == makes a destroyed source read as null, so a one-shot intro that has
	/// already removed itself is recreated on the next PlayMusic call.
	/// </summary>
	private AudioSource currentSongIntroSource;
	private AudioSource currentSongSource;
	private AudioSource currentAmbienceSource;
	private bool musicPaused;

	void Start()
	{
		if (BGameStateManager.CurrentGameState == GameState.Title)
		{
			StartCoroutine(Instance.PlayMusic(TitleSong, null, 0, 1));
		}
		else if (BGameStateManager.CurrentGameState == GameState.Collection)
		{
			StartCoroutine(Instance.PlayMusic(CollectionSong, null, 0, 1));
		}

		setAudioToCurrentMute(AudioType.Music, MusicMuted);
		setAudioToCurrentMute(AudioType.Sfx, SfxMuted);
	}
		
	void OnDestroy()
	{
		instance = null;
	}

	/// <summary>
	/// Scans every AudioSource in the loaded scenes, not only this manager's children. It leaves
	/// the static flags unchanged, which is what lets ForceMuteForAds mute only for a while.
	/// </summary>
	private void setAudioToCurrentMute(AudioType _type, bool _muted)
	{
		AudioSource[] sources = (AudioSource[])FindObjectsOfType(typeof(AudioSource));
		foreach (AudioSource source in sources)
		{
			if (source.GetComponent<BAudioType>().Type == _type)
			{
				source.mute = _muted;
			}
		}
	}

	/// <summary>
	/// Looping sources start through PlayScheduled at dspTime + _delay and stay until something
	/// destroys them. Non-looping sources play at once without the delay and are destroyed after
	/// their clip length.
	/// </summary>
	public AudioSource CreateAndPlayAudio(AudioClip _clip, bool _loop = false, float _volume = 1f, AudioType _type = AudioType.Sfx, double _delay = 0)
	{
		GameObject audioObject = new GameObject(_type + " Audio Object");
		audioObject.transform.parent = this.gameObject.transform;
		BAudioType component = audioObject.AddComponent<BAudioType>();
		component.Type = _type;
		AudioSource newAudioSource = audioObject.AddComponent<AudioSource>();
		newAudioSource.clip = _clip;
		newAudioSource.volume = _volume;
		// Needed because setAudioToCurrentMute affects only sources that already exist when it
		// runs.
		if ((SfxMuted && component.Type == AudioType.Sfx) || (MusicMuted && component.Type == AudioType.Music))
		{
			newAudioSource.mute = true;
		}
		if (_loop)
		{
			newAudioSource.loop = true;
			newAudioSource.PlayScheduled(AudioSettings.dspTime + _delay);
		}
		else
		{
			newAudioSource.Play();
			StartCoroutine(waitForSFXEndThenDestroy(newAudioSource));
		}

		return newAudioSource;
	}

	public AudioSource PlayRandomDefaultMoveSFX()
	{
		// Integer Random.Range excludes its upper bound, so three clips give an index of 0, 1 or
		// 2.
		return CreateAndPlayAudio(MoveSoundsDefault[UnityEngine.Random.Range(0, MoveSoundsDefault.Length)], false, 0.4f);
	}

	public AudioSource PlayRandomWooshMoveSFX()
	{
		return CreateAndPlayAudio(MoveSoundsWhoosh[UnityEngine.Random.Range(0, MoveSoundsWhoosh.Length)], false, 0.4f);
	}
		
	public AudioSource PlayRandomBlockBreakSFX()
	{
		return CreateAndPlayAudio(BreakSoundsBlock[UnityEngine.Random.Range(0, BreakSoundsBlock.Length)], false, 0.35f);
	}

	public AudioSource PlayRandomCrystalBreakSFX()
	{
		return CreateAndPlayAudio(BreakSoundsCrystal[UnityEngine.Random.Range(0, BreakSoundsCrystal.Length)], false, 0.35f);
	}

	public AudioSource PlayCrateBreakSFX()
	{
		return CreateAndPlayAudio(BreakSoundCrate, false, 0.5f);
	}

	public AudioSource PlayElevatorBurstSFX()
	{
		return CreateAndPlayAudio(ElevatorBurstSound, false, 0.45f);
	}

	public AudioSource PlayMenuWhooshSFX(bool _in)
	{
		if (_in)
		{
			return CreateAndPlayAudio(MenuWhooshIn, false, 0.2f);
		}
		else
		{
			return CreateAndPlayAudio(MenuWhooshOut, false, 0.2f);
		}
	}

	/// <summary>
	/// Does all of its work before its single yield. With a 12 s intro and 0.825, the loop is
	/// scheduled 9.9 s past the current DSP time. With no intro, the delay stays 0 and the loop
	/// starts at once.
	/// </summary>
	public IEnumerator PlayMusic(AudioClip _song, AudioClip _songIntro = null, float _introPercentToStartLoop = 0, float _volume = 1f)
	{
		double delay = 0;
		if(_songIntro != null)
		{
			// Erase existing audio if there is any
			if (currentSongIntroSource == null)
			{
				currentSongIntroSource = CreateAndPlayAudio(_songIntro, false, _volume, AudioType.Music);
			}
			else
			{
				currentSongIntroSource.clip = _songIntro;
				currentSongIntroSource.volume = _volume;
				// Play new audio
				currentSongIntroSource.Play();
			}
			 
			delay = _songIntro.length * _introPercentToStartLoop;
		}
			
		// Erase existing audio if there is any
		if (currentSongSource == null)
		{
			currentSongSource = CreateAndPlayAudio(_song, true, _volume, AudioType.Music, delay);
		}
		else
		{
			currentSongSource.clip = _song;
			currentSongSource.volume = _volume;
			// Play new audio
			currentSongSource.PlayScheduled(AudioSettings.dspTime + delay);
		}

		yield return null;
	}

	public void AdjustMusicVolume(float _volume)
	{
		if (currentSongSource != null)
		{
			currentSongSource.volume = _volume;
		}
		if (currentSongIntroSource != null)
		{
			currentSongIntroSource.volume = _volume;
		}
	}

	/// <summary>
	/// Any type other than Music toggles the Sfx flag. The new value is applied to existing sources
	/// and then saved.
	/// </summary>
	public void ToggleMuteSound(AudioType _type)
	{
		bool newState;
		if (_type == AudioType.Music)
		{
			MusicMuted = newState = !MusicMuted;
		}
		else
		{
			SfxMuted = newState = !SfxMuted;
		}
		setAudioToCurrentMute(_type, newState);

		SaveLoadManager.Save();
	}

	/// <summary>
	/// Mutes both types without touching MusicMuted or SfxMuted, so passing false restores the
	/// player's own choice.
	/// </summary>
	public void ForceMuteForAds(bool _mute)
	{
		if (_mute)
		{
			setAudioToCurrentMute(AudioType.Music, true);
			setAudioToCurrentMute(AudioType.Sfx, true);
		}
		else
		{
			setAudioToCurrentMute(AudioType.Music, MusicMuted);
			setAudioToCurrentMute(AudioType.Sfx, SfxMuted);
		}
	}

	/// <summary>
	/// The flag flips even when there is no song source. BGameStateManager calls this once on death
	/// and once more on revive.
	/// </summary>
	public void TogglePauseMusic()
	{
		if (currentSongSource != null)
		{
			if (musicPaused)
				currentSongSource.Play();
			else
				currentSongSource.Pause();
		}

		musicPaused = !musicPaused;
	}

	/// <summary>
	/// A fade time of 0 destroys the source at once. The field is cleared only after any fade has
	/// run.
	/// </summary>
	public void StopMusic(float _fadeTime = 1f)
	{
		if (currentSongSource != null)
		{
			StartCoroutine(fadeOutThenDestroy(currentSongSource, _fadeTime));
		}
	}

	public void StopIntroMusic(float _fadeTime = 1f)
	{
		if (currentSongIntroSource != null)
		{
			StartCoroutine(fadeOutThenDestroy(currentSongIntroSource, _fadeTime));
		}
	}
		
	/// <summary>
	/// Created with the default Sfx type, so ambience follows SfxMuted rather than MusicMuted.
	/// </summary>
	public AudioSource PlayAmbience(AudioClip _amb)
	{
		// Erase existing audio if there is any
		if (currentAmbienceSource == null)
		{
			currentAmbienceSource = CreateAndPlayAudio(_amb, true);
		}
		else
		{
			currentAmbienceSource.clip = _amb;
			// Play new audio
			currentAmbienceSource.Play();
		}
		return currentAmbienceSource;
	}

	/// <summary>
	/// The field is not reset, but Unity's null check treats the destroyed source as null, so a
	/// later PlayAmbience builds a new one.
	/// </summary>
	public void StopAmbience()
	{
		if (currentAmbienceSource != null)
		{
			Destroy(currentAmbienceSource.gameObject);
		}
	}

	IEnumerator waitForSFXEndThenDestroy(AudioSource _as)
	{
		yield return new WaitForSeconds(_as.clip.length);

		Destroy(_as.gameObject);
	}

	/// <summary>
	/// iTween ramps the volume to 0 over _fadeTime while ignoring the time scale, and the wait lets
	/// that ramp run before Destroy.
	/// </summary>
	IEnumerator fadeOutThenDestroy(AudioSource _as, float _fadeTime)
	{
		if (_fadeTime != 0)
		{
			iTween.AudioTo(_as.gameObject, iTween.Hash( "audiosource", _as,
				"volume", 0,
				"time", _fadeTime,
				"ignoretimescale", true));
			yield return new WaitForSeconds(_fadeTime);
		}

		Destroy(_as.gameObject);
		if (_as == currentSongSource)
		{
			currentSongSource = null;
		}
	}
}
