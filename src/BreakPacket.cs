/*
 * Bundles a BreakableBlock target with a time and two optional callbacks, one for when the motion
 * starts and one for when it ends.
 */
using UnityEngine;
using System;

public class BreakPacket {
  public BreakPacket(BreakableBlock _target, float _time, Action _onMotionStarted = null, Action _onMotionEnded = null) {
    Target = _target;
    Time = _time;
    OnMotionStarted = _onMotionStarted;
    OnMotionEnded = _onMotionEnded;
  }

  public BreakableBlock Target;
  public float Time;
  public Action OnMotionStarted;
  public Action OnMotionEnded;
}
