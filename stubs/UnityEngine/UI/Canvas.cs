// Stand-in for the Unity engine (UnityEngine.Canvas): sorting and camera settings as plain state.
namespace UnityEngine {
	public class Canvas : Behaviour {
		public bool overrideSorting;
		public int sortingOrder;
		public string sortingLayerName = "Default";
		public Camera worldCamera;
		public float planeDistance = 100f;
	}
}
