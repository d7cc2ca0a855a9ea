/*
 * Carries a slide destination, a time and optional start and end callbacks, and implements
 * IMotionPacket.
 */
using UnityEngine;
using System;

public class SlideMotionPacket : IMotionPacket {
	public SlideMotionPacket(Vector3 _destination, float _time, Action _onMotionStarted = null, Action _onMotionEnded = null) {
		Destination = _destination;
		Time = _time;
		OnMotionStarted = _onMotionStarted;
		OnMotionEnded = _onMotionEnded;
	}

	public Vector3 Destination;
	public float Time;
	public Action OnMotionStarted;
	public Action OnMotionEnded;
}
