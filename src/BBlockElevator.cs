using UnityEngine;
using System.Linq;
using System;

/// <summary>
/// Script that is attached to a Block that is visualized in gameplay when a player takes an elevator block.
/// This script follows a card's motion path over a given time (the player stays still until motion finishes). The script will 
/// then notify the card game being played to move the character up / down once the motion is complete.
/// </summary>
[Obsolete("This older version is no longer being used. See BBlockElevatorMotionAnim")]
public class BBlockElevator : MonoBehaviour {

    private ElevatorPacket elevatorPacket;
    private float timer;

    //Starting motion position
    private Vector3 start;
    //Destination position
    private Vector3 end;
    //Motion time
    private float time;
    //Path the motion should follow
    private AnimationCurve curve;
    
    /// <summary>
    /// Attaches this script to the given <see cref="Transform"/>, storing the given <see cref="ElevatorPacket"/>.
    /// </summary>
    /// <param name="_target">The <see cref="Transform"/> that needs processing.</param>
    /// <param name="_elevatorPacket">The <see cref="ElevatorPacket"/> that holds all our needed elevator related information.</param>
    public static void SetBlockInMotion(Transform _target, ElevatorPacket _elevatorPacket) {

	    BBlockElevator bm = _target.GetComponent<BBlockElevator>();
	    // A block already riding an elevator keeps its current packet.
	    if (!bm) {
            bm = _target.gameObject.AddComponent<BBlockElevator>();
		    bm.elevatorPacket = _elevatorPacket;
		}
	}

    //Sets references to the curves, positions, and time
	private void Start() {
        start = transform.position;
	    end = elevatorPacket.Destination;
        time = elevatorPacket.Time;
		// Requires exactly one BInspectorAnimationCurve on "Static Behaviours" whose context
		// contains "Elevator"; Single throws on none or several.
		curve = GameObject.Find("Static Behaviours").GetComponents<BInspectorAnimationCurve>().Single(b => b.Context.Contains("Elevator")).Curve;
	}

    //Lerp function
	private static float lerp(float _a, float _b, float _t) {
		return _a + _t * (_b - _a);
	}

    //Once motion is finished, make sure to destroy our component
    private void doDestroy() {
        Destroy(this);
    }

    //Create our motion path, call our callback when we're finished.
	private void Update() {
		// Fires on the first frame only, since the timer increases after this check.
		if (Mathf.Approximately(0f, timer) && elevatorPacket.OnMotionStarted != null) {
			elevatorPacket.OnMotionStarted();
		}

		// Only y moves along the curve; x stays at the start and z at its current value.
		transform.position = new Vector3(start.x, lerp(start.y, end.y, curve.Evaluate(timer / time)), transform.position.z);

        // Checked after positioning, so the last frame is set from curve(timer/time) with timer at
        // or past time, not snapped to the destination.
        if (timer >= time) {
            if (elevatorPacket.OnMotionEnded != null) {
				elevatorPacket.OnMotionEnded();
			}
            doDestroy();			
		}
		timer += Time.deltaTime;
	}
}
