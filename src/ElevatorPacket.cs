/*
 * Carries an elevator destination, a time and optional start and end callbacks; the constructor
 * leaves EaseType unset, so it keeps the enum's default value until it is assigned.
 */
using UnityEngine;
using System;

public class ElevatorPacket {
  public ElevatorPacket(Vector3 _destination, float _time, Action _onMotionStarted = null, Action _onMotionEnded = null) {
    Destination = _destination;
    Time = _time;
    OnMotionStarted = _onMotionStarted;
    OnMotionEnded = _onMotionEnded;
  }

  public Vector3 Destination;
  public float Time;
  public iTween.EaseType EaseType;
  public Action OnMotionStarted;
  public Action OnMotionEnded;
}
