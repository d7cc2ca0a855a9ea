// Stand-in for the Unity engine (UnityEngine.Animator): records the triggers set and states played (no animation runs).
namespace UnityEngine {
	public class Animator : Behaviour {
		public float speed = 1f;
		/// <summary>Stand-in record: the last trigger set and the last state played.</summary>
		[System.NonSerialized] public string LastTrigger, LastState;
		public void SetTrigger(string name) { LastTrigger = name; }
		public void Play(string stateName) { LastState = stateName; }
	}
}
