/*
 * Lets an element inside a ScrollRect both scroll and be clicked. Pointer events reach the parent
 * ScrollRect only after the pointer moves more than 8 pixels from the press. A release without
 * such a drag goes as a click to the first other click handler found under the pointer.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using System.Collections.Generic;

public class ScrollHelper : MonoBehaviour {
	private ScrollRect _rect;

	private Vector2 startDrag;
	private bool _isDragging;

	void Start() {
		_rect = GetComponentInParent<ScrollRect>();
	}

	public void onMouseDown(BaseEventData data) {
		var pointer = (PointerEventData)data;

        if (EventSystem.current.currentSelectedGameObject)
            EventSystem.current.currentSelectedGameObject.GetComponent<Selectable>().OnDeselect(data);

		startDrag = pointer.position;
		_isDragging = false;
	}

	public void onDrag(BaseEventData data) {
		var pointer = (PointerEventData)data;

		if (!_isDragging) {
			// The 8-pixel dead zone keeps small jitter from turning a tap into a scroll.
			if ((pointer.position - startDrag).magnitude > 8.0f) {
				_rect.OnBeginDrag(pointer);
				_isDragging = true;
			}
		}

		if (_isDragging)
			_rect.OnDrag(pointer);
	}

	public void onMouseUp(BaseEventData data) {
		var pointer = (PointerEventData)data;

		if (!_isDragging) {
			var raycastResults = new List<RaycastResult>();
			EventSystem.current.RaycastAll(pointer, raycastResults);
			
			for (int a = 0; a < raycastResults.Count; a++) {
				var click = raycastResults [a].gameObject.GetComponent<IPointerClickHandler>();
				// This object's own click handler is skipped, so the click reaches the element
				// underneath.
				if (click != null && click!=GetComponent<IPointerClickHandler>()) {
					click.OnPointerClick(pointer);
					break;
				}
			}
		} else
			_rect.OnEndDrag(pointer);
	}
}
