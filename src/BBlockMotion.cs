using UnityEngine;
using System;

/// <summary>
/// Script that is attached to a Block that is visualized in gameplay when a player jumps a Block trail. This script follows
/// a card's motion path over a given time (the player stays still until motion finishes). The script will then notify the
/// card game being played to move the character forward once the motion is complete.
/// </summary>
[Obsolete("This older version is no longer being used. See BBlockJumpAndMoveMotionAnim")]
public class BBlockMotion : MonoBehaviour {

	private JumpMotionPacket jumpMotionPacket;
	private float timer;

	//Used as source starting point for the card object
	private Vector3 start;
	//Used as the destination starting point for the card object
	private Vector3 end;
	//Total animation time; used to lerp along the card path
	private float totalTime;
	//Path the card should follow
	private AnimationCurve curve;

	/// <summary>
	/// Attaches this script to the given <see cref="Transform"/>, storing the given <see cref="JumpMotionPacket"/>.
	/// </summary>
	/// <param name="_target">The <see cref="Transform"/> that needs processing.</param>
	/// <param name="_motionPacket">The <see cref="JumpMotionPacket"/> that holds all our needed jump related information.</param>
	public static void SetBlockInJumpMotion(Transform _target, JumpMotionPacket _motionPacket) {

		BBlockMotion bbm = _target.GetComponent<BBlockMotion>();
		// A block already in motion keeps its current packet.
		if (!bbm) {
			bbm = _target.gameObject.AddComponent<BBlockMotion>();
			bbm.jumpMotionPacket = _motionPacket;
		}
	}

	//Sets references to the curves and start / end positions, tweaking as necessary
	private void Start() {
		start = transform.position;
		end = jumpMotionPacket.Destination;
		totalTime = jumpMotionPacket.Time;
		curve = jumpMotionPacket.Curve;
	}

	//Based off curves and statics provided in creation, handles moving the block in jump motion to make it look like it hopped over stuff
	//Invokes callback when finished so that we can let the CardGame script know that it can move the player block forward now.
	private void Update() {
		// Pauses while play is disabled, except during transitions so jumps can finish then.
		if (!BGameStateManager.PlayerAllowedToPlay && BGameStateManager.CurrentGameState != GameState.Transition) {
			return;
		}

		// Starts the callback on the first updated frame only, since the timer is still zero
		// there.
		if (Mathf.Approximately(timer, 0f) && jumpMotionPacket.OnMotionStarted != null) {
			jumpMotionPacket.OnMotionStarted();
		}

		bool yGoingDown = (end.y < start.y); //End height if less than start height, then it's down
		float percentDone = timer / totalTime; //Lerp amount between our starting x and ending x points

        float heightMin = start.y;
        // Descending jumps use the first half of the curve and ascending ones the second, then
        // rescale to 0..1; e.g. ascending at 50% reads curve(0.75), and a curve value of 0.8 gives
        // 0.6.
        float percentDoneInY = curve.Evaluate(percentDone / 2 + (yGoingDown ? 0f : .5f));
        percentDoneInY = yGoingDown ? percentDoneInY / .5f : (percentDoneInY - .5f) / .5f;
		float heightMax = end.y;

        // Edge case for if we're jumping horizontally and not going over any objects
        if (Mathf.Approximately(heightMin, heightMax)) {
            float deltaHeight = .3f * GameplayCameraSettings.BlockSize;
            if (percentDone <= .5f) {
                heightMax += deltaHeight;
            } else {
                heightMin += deltaHeight;
            }
            percentDoneInY = percentDone;
        }
        

        Vector3 targetPos = new Vector3(lerp(start.x, end.x, percentDone), lerp(heightMin, heightMax, percentDoneInY), start.z); //Based on our max height, figure out where on the motion curve we are
		
        transform.position = targetPos; //Move in that direction

		timer += Time.deltaTime;
		if (timer >= totalTime) { //Notify callback when we're done moving along the card
			// Snaps to the exact destination so frame-time overshoot leaves no error.
			transform.position = end;
			if (jumpMotionPacket.OnMotionEnded != null) {
				jumpMotionPacket.OnMotionEnded();
			}
			Destroy(this);
		}
	}

	//Lerp function
	private static float lerp(float _a, float _b, float _t) {
		return _a + _t * (_b - _a);
	}
}
