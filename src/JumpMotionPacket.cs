/*
 * Carries a jump destination, a time, an optional AnimationCurve and optional start and end
 * callbacks, and implements IMotionPacket.
 */
using UnityEngine;
using System;

public class JumpMotionPacket : IMotionPacket {
  public JumpMotionPacket(Vector3 _destination, float _time, AnimationCurve _curve = null, Action _onMotionStarted = null, Action _onMotionEnded = null) {
    Destination = _destination;
    Time = _time;
    Curve = _curve;
    OnMotionStarted = _onMotionStarted;
    OnMotionEnded = _onMotionEnded;
  }

  public Vector3 Destination;
  public float Time;
  public AnimationCurve Curve;
  public Action OnMotionStarted;
  public Action OnMotionEnded;
}
