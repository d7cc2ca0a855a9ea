using UnityEngine;

/// <summary>
/// The dimming background behind overlays; OverlayInstantiater tweens its alpha.
/// </summary>
public class BReusableBackground : MonoBehaviour
{
	public void UpdateAlpha(float _alpha)
	{
		GetComponent<CanvasGroup>().alpha = _alpha;
	}
}
