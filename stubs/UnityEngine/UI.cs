// Stand-in for the Unity engine: events, the event system and the UI components, which keep their
// values and fire their events as the engine does, and draw nothing.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.Events
{
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);

	public abstract class UnityEventBase
	{
		protected List<Delegate> listeners = new List<Delegate>();

		/// <summary>A copy with its own list of listeners, each passed through map.</summary>
		internal UnityEventBase Copy(Func<Delegate, object> map)
		{
			var copy = (UnityEventBase)Activator.CreateInstance(GetType());
			copy.listeners = listeners.Select(l => (Delegate)map(l)).ToList();
			return copy;
		}

		public void RemoveAllListeners() { listeners.Clear(); }
	}

	public class UnityEvent : UnityEventBase
	{
		public void AddListener(UnityAction call) { listeners.Add(call); }
		public void RemoveListener(UnityAction call) { listeners.Remove(call); }
		public void Invoke() { foreach (UnityAction l in listeners.ToList()) l(); }
	}

	public class UnityEvent<T0> : UnityEventBase
	{
		public void AddListener(UnityAction<T0> call) { listeners.Add(call); }
		public void RemoveListener(UnityAction<T0> call) { listeners.Remove(call); }
		public void Invoke(T0 arg0) { foreach (UnityAction<T0> l in listeners.ToList()) l(arg0); }
	}
}

namespace UnityEngine.EventSystems
{
	public interface IEventSystemHandler { }
	public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
	public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
	public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
	public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
	public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
	public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }

	public class BaseEventData
	{
		public BaseEventData(EventSystem eventSystem) { }
	}

	public class PointerEventData : BaseEventData
	{
		public Vector2 position, pressPosition, delta;
		public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
	}

	public struct RaycastResult { public GameObject gameObject; }

	public class EventSystem : Behaviour
	{
		static EventSystem _current;
		public static EventSystem current { get { return _current ? _current : _current = Object.FindObjectOfType<EventSystem>(); } }
		public GameObject currentSelectedGameObject { get; private set; }

		/// <summary>
		/// This stub only stores the object. Unity also sends deselect to the object selected
		/// before and select to the new one, so InputField.OnDeselect is never reached from here.
		/// </summary>
		public void SetSelectedGameObject(GameObject selected, BaseEventData data) { currentSelectedGameObject = selected; }

		/// <summary>There is no geometry: the UI objects under the pointer are the one it is over and its parents.</summary>
		public void RaycastAll(PointerEventData eventData, List<RaycastResult> results)
		{
			results.AddRange(Engine.Under().Where(g => g.transform is RectTransform).Select(g => new RaycastResult { gameObject = g }));
		}
	}

	public enum EventTriggerType { PointerEnter, PointerExit, PointerDown, PointerUp, PointerClick, Drag, BeginDrag, EndDrag }

	/// <summary>Handles every pointer event, passing each on to the listeners set for it.</summary>
	public class EventTrigger : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerClickHandler, IBeginDragHandler, IDragHandler, IEndDragHandler
	{
		public class TriggerEvent : UnityEvent<BaseEventData> { }
		public class Entry { public EventTriggerType eventID; public TriggerEvent callback = new TriggerEvent(); }
		public List<Entry> triggers = new List<Entry>();

		void Send(EventTriggerType id, BaseEventData data)
		{
			foreach (var e in triggers.Where(e => e.eventID == id)) e.callback.Invoke(data);
		}
		public void OnPointerDown(PointerEventData eventData) { Send(EventTriggerType.PointerDown, eventData); }
		public void OnPointerUp(PointerEventData eventData) { Send(EventTriggerType.PointerUp, eventData); }
		public void OnPointerClick(PointerEventData eventData) { Send(EventTriggerType.PointerClick, eventData); }
		public void OnBeginDrag(PointerEventData eventData) { Send(EventTriggerType.BeginDrag, eventData); }
		public void OnDrag(PointerEventData eventData) { Send(EventTriggerType.Drag, eventData); }
		public void OnEndDrag(PointerEventData eventData) { Send(EventTriggerType.EndDrag, eventData); }
	}
}

namespace UnityEngine.UI
{
	public class Graphic : Behaviour
	{
		public Color color = Color.white;
	}

	public class Image : Graphic { public Sprite sprite; }

	/// <summary>Its preferred width is the sum of its font's advances at its size.</summary>
	public class Text : Graphic
	{
		public string text = "";
		public Font font;
		public int fontSize = 14;
		public FontStyle fontStyle;
		public float lineSpacing = 1;

		public float preferredWidth
		{
			get
			{
				float width = 0;
				foreach (var ch in text)
				{
					font.GetCharacterInfo(ch, out var info, fontSize, fontStyle);
					width += info.advance;
				}
				return width;
			}
		}
	}

	public struct SpriteState { public Sprite highlightedSprite, pressedSprite, disabledSprite; }

	public class Selectable : Behaviour
	{
		public bool interactable = true;
		public SpriteState spriteState;
		public Graphic targetGraphic;
		public virtual void OnDeselect(BaseEventData eventData) { }
	}

	public class Button : Selectable, IPointerClickHandler
	{
		public class ButtonClickedEvent : UnityEvent { }
		public ButtonClickedEvent onClick = new ButtonClickedEvent();
		/// <summary>
		/// Only interactable is checked here. Unity also ignores the click while the button is
		/// inactive or a parent CanvasGroup blocks interaction.
		/// </summary>
		public void OnPointerClick(PointerEventData eventData) { if (interactable) onClick.Invoke(); }
	}

	public class ToggleGroup : Behaviour { }

	/// <summary>A click flips it; in a group, turning one on turns the others off, and the one on stays on.</summary>
	public class Toggle : Selectable, IPointerClickHandler
	{
		public class ToggleEvent : UnityEvent<bool> { }
		public ToggleEvent onValueChanged = new ToggleEvent();
		public ToggleGroup group;
		bool _isOn;

		public bool isOn
		{
			get { return _isOn; }
			set
			{
				if (_isOn == value) return;
				_isOn = value;
				if (value && group)
					foreach (var other in Object.FindObjectsOfType<Toggle>().Where(t => t != this && t.group == group))
						other.isOn = false;
				onValueChanged.Invoke(value);
			}
		}

		public void OnPointerClick(PointerEventData eventData)
		{
			if (interactable && !(group && isOn)) isOn = !isOn;
		}
	}

	public class InputField : Selectable, IPointerClickHandler
	{
		public class OnChangeEvent : UnityEvent<string> { }
		public class SubmitEvent : UnityEvent<string> { }
		public OnChangeEvent onValueChanged = new OnChangeEvent();
		/// <summary>
		/// This stub never invokes onEndEdit, while Unity fires it when editing ends, as on
		/// deselect.
		/// </summary>
		public SubmitEvent onEndEdit = new SubmitEvent();
		string _text = "";

		public string text
		{
			get { return _text; }
			set
			{
				value = value ?? "";
				if (_text == value) return;
				_text = value;
				onValueChanged.Invoke(value);
			}
		}

		public bool isFocused { get; private set; }
		public void OnPointerClick(PointerEventData eventData) { isFocused = true; }
		public override void OnDeselect(BaseEventData eventData) { isFocused = false; }
	}

	public class Slider : Selectable
	{
		/// <summary>
		/// A plain field here. Unity clamps the value to the slider's range and fires
		/// onValueChanged, while this stub keeps any value and notifies nothing.
		/// </summary>
		public float value;
	}

	/// <summary>Dragging moves the content by the pointer's movement.</summary>
	public class ScrollRect : Behaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
	{
		public RectTransform content;
		/// <summary>
		/// Setting this moves nothing in this stub, unlike Unity, where it scrolls the content.
		/// </summary>
		public Vector2 normalizedPosition;
		public void OnBeginDrag(PointerEventData eventData) { }
		public void OnDrag(PointerEventData eventData) { if (content) content.anchoredPosition += eventData.delta; }
		public void OnEndDrag(PointerEventData eventData) { }
	}
}
