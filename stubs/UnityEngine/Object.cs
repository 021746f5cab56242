// Stand-in for the Unity engine: objects, game objects, components and their lifecycle.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		[NonSerialized] string _name;
		[NonSerialized] internal bool destroyed;

		public virtual string name { get { return _name; } set { _name = value; } }

		public static implicit operator bool(Object o) { return !ReferenceEquals(o, null) && !o.destroyed; }
		public static bool operator ==(Object a, Object b)
		{
			if (!a || !b) return !a && !b;
			return ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public override string ToString() { return name + " (" + GetType().Name + ")"; }

		/// <summary>Takes effect at the end of the frame.</summary>
		public static void Destroy(Object o) { if (o) Engine.destroyQueue.Add(o); }

		public static void DontDestroyOnLoad(Object o)
		{
			var go = o as GameObject ?? ((Component)o).gameObject;
			go.transform.root.gameObject.scene = -1;
		}

		public static T Instantiate<T>(T original) where T : Object { return (T)Engine.Clone(original, null); }

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			var clone = Engine.Clone(original, go => { go.transform.position = position; go.transform.rotation = rotation; });
			return clone;
		}

		public static T FindObjectOfType<T>() where T : Object { return FindObjectsOfType<T>().FirstOrDefault(); }

		public static T[] FindObjectsOfType<T>() where T : Object
		{
			// Only components are searched, so asking for GameObject gives an empty array in this
			// stub, unlike Unity, which returns the active game objects.
			return Engine.objects.Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<T>()).ToArray();
		}
	}

	public class GameObject : Object
	{
		[NonSerialized] internal List<Component> components = new List<Component>();
		[NonSerialized] internal bool asset;
		[NonSerialized] internal int scene;
		bool _active = true;
		public string tag = "Untagged";
		public int layer;

		public GameObject(string name = "New Game Object", params Type[] types)
		{
			this.name = name;
			scene = Engine.building ?? Engine.activeScene;
			AddComponent(types.Contains(typeof(RectTransform)) ? typeof(RectTransform) : typeof(Transform));
			Engine.objects.Add(this);
			foreach (var t in types.Where(t => t != typeof(RectTransform)))
				AddComponent(t);
		}

		public Transform transform { get { return (Transform)components[0]; } }
		public GameObject gameObject { get { return this; } }
		public bool activeSelf { get { return _active; } }
		public bool activeInHierarchy
		{
			get
			{
				if (destroyed || !_active) return false;
				var p = transform.parent;
				return p ? p.gameObject.activeInHierarchy : !asset;
			}
		}

		public void SetActive(bool value)
		{
			if (_active == value) return;
			_active = value;
			Engine.Refresh(this);
		}

		public Component AddComponent(Type type)
		{
			// Types named by RequireComponent on the class are not added here, whereas Unity adds
			// any missing required components along with the new one.
			var c = (Component)Activator.CreateInstance(type, true);
			c.gameObject = this;
			components.Add(c);
			if (c is Behaviour b) Engine.Refresh(b);
			return c;
		}
		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

		public T GetComponent<T>() { return transform.GetComponent<T>(); }
		public T GetComponentInChildren<T>() { return transform.GetComponentInChildren<T>(); }

		public static GameObject Find(string name)
		{
			return Engine.objects.FirstOrDefault(g => g.activeInHierarchy && g.name == name);
		}
	}

	public class Component : Object
	{
		[NonSerialized] internal GameObject _gameObject;
		public GameObject gameObject { get { return _gameObject; } internal set { _gameObject = value; } }
		public Transform transform { get { return gameObject.transform; } }
		public override string name { get { return gameObject.name; } set { gameObject.name = value; } }
		public string tag { get { return gameObject.tag; } set { gameObject.tag = value; } }

		public T GetComponent<T>()
		{
			foreach (var c in gameObject.components)
				if (c is T t && c) return t;
			return default(T);
		}

		public T[] GetComponents<T>() { return gameObject.components.OfType<T>().ToArray(); }

		public T GetComponentInChildren<T>()
		{
			var own = GetComponent<T>();
			if (own != null) return own;
			foreach (var child in transform.children)
			{
				if (!child.gameObject.activeSelf) continue;
				var found = child.GetComponentInChildren<T>();
				if (found != null) return found;
			}
			return default(T);
		}

		public T GetComponentInParent<T>()
		{
			for (var t = transform; t; t = t.parent)
			{
				var c = t.GetComponent<T>();
				if (c != null) return c;
			}
			return default(T);
		}
	}

	public class Behaviour : Component
	{
		bool _enabled = true;
		[NonSerialized] internal bool awoken, enabledState, started;
		[NonSerialized] internal List<Coroutine> routines = new List<Coroutine>();

		public bool enabled
		{
			get { return _enabled; }
			set { if (_enabled == value) return; _enabled = value; Engine.Refresh(this); }
		}
		public bool isActiveAndEnabled { get { return enabledState; } }
	}

	public class MonoBehaviour : Behaviour
	{
		public Coroutine StartCoroutine(IEnumerator routine)
		{
			// The routine starts whether or not its game object is active, unlike Unity, which
			// refuses to start a coroutine on an inactive game object.
			var c = new Coroutine { routine = routine };
			routines.Add(c);
			c.Advance();
			return c;
		}

		public void StopCoroutine(Coroutine routine) { if (routine != null) { routine.done = true; routines.Remove(routine); } }
	}

	public class YieldInstruction { }

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public class AsyncOperation : YieldInstruction
	{
		public bool isDone { get; internal set; }
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal IEnumerator routine;
		internal bool done;
		object _wait;
		float _resumeAt;
		int _frame;

		internal bool ready
		{
			get
			{
				if (_frame == Engine.frameCount) return false;
				if (_wait is WaitForSeconds) return Time.time >= _resumeAt - 1e-4f;
				if (_wait is AsyncOperation op) return op.isDone;
				if (_wait is Coroutine c) return c.done;
				return true;
			}
		}

		internal void Advance()
		{
			if (!routine.MoveNext()) { done = true; return; }
			_wait = routine.Current;
			_frame = Engine.frameCount;
			if (_wait is WaitForSeconds w) _resumeAt = Time.time + w.seconds;
		}
	}

	[AttributeUsage(AttributeTargets.Field)] public class SerializeField : Attribute { }
	[AttributeUsage(AttributeTargets.Field)] public class HideInInspector : Attribute { }
	/// <summary>
	/// The header text is dropped in this stub; Unity keeps it in the attribute's header field.
	/// </summary>
	[AttributeUsage(AttributeTargets.Field)] public class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
	/// <summary>
	/// The bounds are dropped in this stub; Unity keeps them in the attribute's min and max fields.
	/// </summary>
	[AttributeUsage(AttributeTargets.Field)] public class RangeAttribute : Attribute { public RangeAttribute(float min, float max) { } }
	[AttributeUsage(AttributeTargets.Class)] public class ExecuteInEditMode : Attribute { }
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)] public class RequireComponent : Attribute { public RequireComponent(Type type) { } }
	[AttributeUsage(AttributeTargets.Class)]
	public class CreateAssetMenuAttribute : Attribute { public string fileName; public string menuName; }

	/// <summary>
	/// Sends the engine's messages to a script's own methods of that name, whatever their access,
	/// declared on the script's class or one of its bases.
	/// </summary>
	static class Messages
	{
		static readonly Dictionary<(Type, string), MethodInfo> _cache = new Dictionary<(Type, string), MethodInfo>();

		internal static MethodInfo Find(Type type, string message)
		{
			if (_cache.TryGetValue((type, message), out var m)) return m;
			for (var t = type; m == null && t != null && t != typeof(Object); t = t.BaseType)
				m = t.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
			return _cache[(type, message)] = m;
		}

		internal static void Send(Component c, string message)
		{
			var m = Find(c.GetType(), message);
			if (m == null) return;
			try { m.Invoke(c, null); }
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
		}
	}
}
