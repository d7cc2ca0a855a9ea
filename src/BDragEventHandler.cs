/*
 * Forwards drag and end-of-drag events as onDrag and onDragEnded messages to this object and its
 * parents, where receiving them is optional.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class BDragEventHandler : MonoBehaviour, IDragHandler, IEndDragHandler {

	#region IDragHandler implementation
  public void OnDrag (PointerEventData eventData) {
    SendMessageUpwards("onDrag", SendMessageOptions.DontRequireReceiver);
  }
	#endregion

  #region IEndDragHandler implementation
  public void OnEndDrag (PointerEventData eventData) {
    SendMessageUpwards("onDragEnded", SendMessageOptions.DontRequireReceiver);
  }
  #endregion
}
