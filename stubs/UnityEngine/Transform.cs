// Stand-in for the Unity engine: the transform hierarchy, with local and world values kept consistent.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// Only a direct child whose name matches exactly is found here, while Unity's FindChild also
	/// takes a slash-separated path and searches descendants below the children.
	/// </summary>
	public class Transform : Component
	{
		[NonSerialized] internal Transform _parent;
		[NonSerialized] internal List<Transform> children = new List<Transform>();
		public Vector3 localPosition;
		public Quaternion localRotation = Quaternion.identity;
		public Vector3 localScale = Vector3.one;

		public Transform parent { get { return _parent; } set { SetParent(value); } }
		public Transform root { get { return _parent ? _parent.root : this; } }
		public int childCount { get { return children.Count; } }
		public Transform GetChild(int index) { return children[index]; }

		public Transform FindChild(string name)
		{
			foreach (var c in children)
				if (c.name == name) return c;
			return null;
		}

		public Vector3 position
		{
			get { return _parent ? _parent.rotation * Vector3.Scale(_parent.lossyScale, localPosition) + _parent.position : localPosition; }
			set { localPosition = _parent ? Vector3.Unscale(Quaternion.Inverse(_parent.rotation) * (value - _parent.position), _parent.lossyScale) : value; }
		}

		public Quaternion rotation
		{
			get { return _parent ? _parent.rotation * localRotation : localRotation; }
			set { localRotation = _parent ? Quaternion.Inverse(_parent.rotation) * value : value; }
		}

		public Vector3 lossyScale { get { return _parent ? Vector3.Scale(_parent.lossyScale, localScale) : localScale; } }

		public void Rotate(float x, float y, float z) { localRotation = localRotation * Quaternion.Euler(x, y, z); }

		public void SetParent(Transform p) { SetParent(p, true); }

		public void SetParent(Transform p, bool worldPositionStays)
		{
			Vector3 pos = position, scale = lossyScale;
			Quaternion rot = rotation;
			if (_parent) _parent.children.Remove(this);
			_parent = p;
			if (p) p.children.Add(this);
			if (worldPositionStays)
			{
				position = pos;
				rotation = rot;
				localScale = p ? Vector3.Unscale(scale, p.lossyScale) : scale;
			}
			Engine.Refresh(gameObject);
		}

		public void SetAsFirstSibling() { if (_parent) { _parent.children.Remove(this); _parent.children.Insert(0, this); } }
		public void SetAsLastSibling() { if (_parent) { _parent.children.Remove(this); _parent.children.Add(this); } }
	}

	public struct Rect
	{
		public float x, y, width, height;
		public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
	}

	/// <summary>A UI transform: its size is sizeDelta, whatever the anchors.</summary>
	public class RectTransform : Transform
	{
		public Vector2 anchorMin = Vector2.one * .5f;
		public Vector2 anchorMax = Vector2.one * .5f;
		public Vector2 sizeDelta = new Vector2(100, 100);

		public Rect rect { get { return new Rect(-sizeDelta.x / 2, -sizeDelta.y / 2, sizeDelta.x, sizeDelta.y); } }
		/// <summary>
		/// The anchored positions read and write localPosition directly, with no offset from
		/// anchors or pivot as Unity applies.
		/// </summary>
		public Vector3 anchoredPosition3D { get { return localPosition; } set { localPosition = value; } }
		public Vector2 anchoredPosition { get { return localPosition; } set { localPosition = new Vector3(value.x, value.y, localPosition.z); } }
	}
}
