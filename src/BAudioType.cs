/*
 * Tags a GameObject with the AudioType category its audio belongs to.
 */
using System;
using UnityEngine;

public class BAudioType : MonoBehaviour
{
	public AudioType Type;
}
