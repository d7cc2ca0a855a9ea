/*
 * At start, mutes this object's AudioSource if the BAudioManager mute flag for its BAudioType
 * category is set; it never unmutes.
 */
using System;
using UnityEngine;

public class BCheckIfMuted : MonoBehaviour
{
	private AudioType type;
	private AudioSource source;

	private void Awake()
	{
		type = GetComponent<BAudioType>().Type;
		source = GetComponent<AudioSource>();
	}

	private void Start()
	{
		if((BAudioManager.SfxMuted && type == AudioType.Sfx)
			||(BAudioManager.MusicMuted && type == AudioType.Music))
		{
			source.mute = true;
		}
	}
}
