/*
 * Arranges UI children in an evenly spaced horizontal row that can be dragged without end. The
 * layout is recomputed every frame from a base offset plus the live drag, and once the offset
 * passes one slot the child at one end moves to the other end. Clicks are passed on to the next
 * handler under the pointer.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.EventSystems;

[RequireComponent(typeof(RectTransform))]
[ExecuteInEditMode]
public class FlagCarousel : MonoBehaviour, IPointerClickHandler, IBeginDragHandler, IEndDragHandler, IDragHandler
{
	public float spacing;
	public float width;

	bool _isDragged;
	RectTransform _rt;
	float _drag;
	float _startDrag;

	void Start()
	{
		_rt = transform as RectTransform;

		for (int i = 0; i < transform.childCount; i++)
		{
			var rt = transform.GetChild(i) as RectTransform;
			if (!rt)
				continue;

			rt.anchorMax = Vector2.one * .5f;
			rt.anchorMin = Vector2.one * .5f;
			// Each child is anchored at the centre, width wide and as tall as the carousel.
			rt.sizeDelta = new Vector2(width, _rt.rect.height);
			rt.anchoredPosition3D = Vector3.zero;
		}
	}

	void Update()
	{
		if (_rt.childCount < 2)
			return;
		
		// Example: three children, width 100 and spacing 10 give totalSize 320, so x values start
		// at -160 and step by 110, plus the drag offset.
		float totalSize = _rt.childCount * width + (_rt.childCount - 1) * spacing;

		for (int i = 0; i < transform.childCount; i++)
		{
			var rt = transform.GetChild(i) as RectTransform;

			rt.anchoredPosition3D = new Vector3(-totalSize / 2 + (width + spacing) * i + _startDrag + _drag, 0, 0);
		}
	}

	public void OnBeginDrag(PointerEventData eventData)
	{
		_isDragged = true;
	}

	public void OnDrag(PointerEventData eventData)
	{
		// Dividing by lossyScale converts screen pixels into local units.
		_drag += eventData.delta.x / _rt.lossyScale.x;

		float rightMargin = width + spacing;
		// Moving the end child to the front while taking off one slot leaves every visible
		// position unchanged, so the row wraps with no jump.
		if (_startDrag + _drag > rightMargin)
		{
			_drag -= rightMargin;
			_rt.GetChild(_rt.childCount - 1).SetAsFirstSibling();
		}
		if (_startDrag + _drag < -rightMargin)
		{
			_drag += rightMargin;
			_rt.GetChild(0).SetAsLastSibling();
		}
	}

	public void OnEndDrag(PointerEventData eventData)
	{
		_startDrag += _drag;
		_drag = 0;
		_isDragged = false;
	}

	public void OnPointerClick(PointerEventData eventData)
	{
		if (_isDragged)
			return;
		
		var list = new List<RaycastResult>();
		EventSystem.current.RaycastAll(eventData, list);
		for (int i = 0; i < list.Count; i++)
		{
			// This component takes the click itself, so the click is forwarded to the first other
			// click handler found under the pointer.
			var cb = list[i].gameObject.GetComponent<IPointerClickHandler>();
			if (cb != null && !cb.Equals(this))
			{
				cb.OnPointerClick(eventData);
				break;
			}
		}
	}
}
