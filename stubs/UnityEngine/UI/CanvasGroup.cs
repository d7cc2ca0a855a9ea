// Stand-in for the Unity engine (UnityEngine.CanvasGroup): alpha, interactable, blocksRaycasts as plain state.
namespace UnityEngine {
	public class CanvasGroup : Behaviour {
		[SerializeField] float m_Alpha = 1f;
		public float alpha { get => m_Alpha; set => m_Alpha = Mathf.Clamp01(value); }
		public bool interactable = true, blocksRaycasts = true, ignoreParentGroups;
	}
}
