// Stand-in for the Unity engine (UnityEngine.UI.Selectable): interactable flag (a CanvasGroup above can turn it off).
namespace UnityEngine.UI {
	public class Selectable : MonoBehaviour {
		[SerializeField] bool m_Interactable = true;
		public bool interactable { get => m_Interactable; set => m_Interactable = value; }
		/// <summary>interactable, and no CanvasGroup on this object or above forbids interaction.</summary>
		public virtual bool IsInteractable() {
			for (Transform t = transform; t != null; t = t.parent) {
				foreach (var g in t.GetComponents<CanvasGroup>()) {
					if (g.enabled && !g.interactable) return false;
					if (g.enabled && g.ignoreParentGroups) return m_Interactable;
				}
			}
			return m_Interactable;
		}
	}
}
