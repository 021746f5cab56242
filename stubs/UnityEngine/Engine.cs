// Stand-in for the Unity engine: the frame loop, the lifecycle messages, Instantiate, Destroy, scenes
// and the pointer, driven by a host program or a test.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.EventSystems;

namespace UnityEngine
{
	public static class Engine
	{
		internal static List<GameObject> objects = new List<GameObject>();
		internal static List<Object> destroyQueue = new List<Object>();
		internal static int frameCount;
		internal static int? building;
		internal static int activeScene;
		internal static int suspended;
		internal static readonly Dictionary<int, Action> scenes = new Dictionary<int, Action>();
		internal static HashSet<KeyCode> keys = new HashSet<KeyCode>();

		public static bool quit { get; internal set; }

		/// <summary>Registers the builder of a scene, as the engine's build settings list it.</summary>
		public static void RegisterScene(int index, Action build) { scenes[index] = build; }

		/// <summary>Makes go a prefab: an asset that is not in the world and is only cloned.</summary>
		public static GameObject Asset(GameObject go) { go.asset = true; return go; }

		/// <summary>The objects at the top of the hierarchy, in the order they were made.</summary>
		public static IEnumerable<GameObject> Roots() { return objects.Where(g => !g.transform.parent && !g.asset).ToList(); }

		/// <summary>Destroys every object and starts the clock again, for a new run.</summary>
		public static void Reset()
		{
			foreach (var go in objects.ToList())
				if (!go.transform.parent) Object.Destroy(go);
			FlushDestroyed();
			Time.time = 0;
			frameCount = 0;
			activeScene = 0;
			quit = false;
			keys.Clear();
			Input.mousePosition = new Vector3(Screen.width / 2, Screen.height / 2);
			Input.acceleration = Vector3.zero;
			Screen.orientation = ScreenOrientation.Portrait;
			_over = _pressed = _uiPressObject = null;
			_pointer = null;
		}

		/// <summary>Builds a scene: no script awakes until every object of it stands.</summary>
		internal static void Build(int index)
		{
			int first = objects.Count;
			suspended++;
			building = index;
			try { scenes[index](); }
			finally { building = null; suspended--; }
			activeScene = index;
			foreach (var go in objects.Skip(first).Where(g => !g.transform.parent).ToList())
				Refresh(go);
		}

		/// <summary>Runs frames of the given length.</summary>
		public static void Run(int frames, float deltaTime = 1 / 60f)
		{
			for (int i = 0; i < frames && !quit; i++)
				Frame(deltaTime);
		}

		public static void Frame(float deltaTime = 1 / 60f)
		{
			frameCount++;
			Time.deltaTime = deltaTime;
			Time.time += deltaTime;
			if (_pressed) SendMouse(_pressed, "OnMouseDrag");
			foreach (var b in Behaviours())
				if (b.enabledState && !b.started) { b.started = true; Messages.Send(b, "Start"); }
			foreach (var b in Behaviours())
				if (b.enabledState && b.started) Messages.Send(b, "Update");
			foreach (var b in Behaviours())
				foreach (var c in b.routines.ToList())
				{
					if (!c.done && c.ready)
					{
						try { c.Advance(); }
						catch (Exception e) { c.done = true; Debug.LogException(e); }
					}
					if (c.done) b.routines.Remove(c);
				}
			keys.Clear();
			FlushDestroyed();
		}

		static List<Behaviour> Behaviours()
		{
			return objects.Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<Behaviour>()).ToList();
		}

		/// <summary>Sends Awake, OnEnable and OnDisable as the objects under go become active and enabled or not.</summary>
		internal static void Refresh(GameObject go)
		{
			if (suspended > 0 || go.destroyed) return;
			foreach (var c in go.components.ToList())
				if (c is Behaviour b) Refresh(b);
			foreach (var child in go.transform.children.ToList())
				Refresh(child.gameObject);
		}

		internal static void Refresh(Behaviour b)
		{
			if (suspended > 0 || b.destroyed) return;
			bool active = b.gameObject.activeInHierarchy;
			if (active && !b.awoken) { b.awoken = true; Messages.Send(b, "Awake"); }
			bool on = b.gameObject.activeInHierarchy && b.enabled && !b.destroyed;
			if (on != b.enabledState)
			{
				b.enabledState = on;
				Messages.Send(b, on ? "OnEnable" : "OnDisable");
			}
			if (!b.gameObject.activeInHierarchy) b.routines.Clear();
		}

		static void FlushDestroyed()
		{
			while (destroyQueue.Count > 0)
			{
				var o = destroyQueue[0];
				destroyQueue.RemoveAt(0);
				if (o) DestroyNow(o);
			}
		}

		static void DestroyNow(Object o)
		{
			if (o is GameObject go)
			{
				if (go.transform.parent) go.transform.parent.children.Remove(go.transform);
				foreach (var child in go.transform.children.ToList())
					DestroyNow(child.gameObject);
				foreach (var c in go.components)
					Ending(c);
				objects.Remove(go);
				go.destroyed = true;
			}
			else if (o is Component c)
			{
				Ending(c);
				c.gameObject.components.Remove(c);
			}
			else o.destroyed = true;
		}

		/// <summary>A component's last messages: OnDisable if it was enabled, OnDestroy if it had awoken.</summary>
		static void Ending(Component c)
		{
			if (c is Behaviour b)
			{
				if (b.enabledState) { b.enabledState = false; Messages.Send(b, "OnDisable"); }
				if (b.awoken) Messages.Send(b, "OnDestroy");
				b.routines.Clear();
			}
			c.destroyed = true;
		}

		/// <summary>
		/// Clones a game object with its children and components: serialized fields are copied, references
		/// inside the original point at the clone's own objects, and events get their own listeners.
		/// </summary>
		internal static Object Clone(Object original, Action<GameObject> place)
		{
			var source = original as GameObject ?? ((Component)original).gameObject;
			var map = new Dictionary<Object, Object>();
			suspended++;
			GameObject root;
			try
			{
				root = CloneTree(source, map);
				foreach (var pair in map.ToList())
					if (pair.Key is Component c) CopyFields(c, (Component)pair.Value, map);
				root.name = source.name + "(Clone)";
				root.scene = activeScene;
				place?.Invoke(root);
			}
			finally { suspended--; }
			Refresh(root);
			return map[original];
		}

		static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map)
		{
			var go = new GameObject(source.name, source.transform is RectTransform ? new[] { typeof(RectTransform) } : new Type[0]);
			go.SetActive(source.activeSelf);
			go.tag = source.tag;
			go.layer = source.layer;
			map[source] = go;
			map[source.transform] = go.transform;
			foreach (var c in source.components.Skip(1))
				map[c] = go.AddComponent(c.GetType());
			foreach (var child in source.transform.children)
				CloneTree(child.gameObject, map).transform.SetParent(go.transform, false);
			return go;
		}

		static void CopyFields(Component from, Component to, Dictionary<Object, Object> map)
		{
			for (var t = from.GetType(); t != typeof(Component); t = t.BaseType)
				foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					bool serialized = f.IsPublic || f.IsDefined(typeof(SerializeField)) || t.Assembly == typeof(Engine).Assembly;
					if (!serialized || f.IsDefined(typeof(NonSerializedAttribute)) || typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
					f.SetValue(to, Remap(f.GetValue(from), map));
				}
		}

		static object Remap(object value, Dictionary<Object, Object> map)
		{
			if (value is Object o) return map.TryGetValue(o, out var mapped) ? mapped : o;
			if (value is Events.UnityEventBase e) return e.Copy(d => Remap(d, map));
			if (value is Delegate d && d.Target is Object target && map.TryGetValue(target, out var to))
				return Delegate.CreateDelegate(d.GetType(), to, d.Method);
			if (value is Array a)
			{
				var copy = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++) copy.SetValue(Remap(a.GetValue(i), map), i);
				return copy;
			}
			if (value is IList list && value.GetType().IsGenericType)
			{
				var copy = (IList)Activator.CreateInstance(value.GetType());
				foreach (var item in list) copy.Add(Remap(item, map));
				return copy;
			}
			return value;
		}

		// The pointer: what it is over, what the mouse messages and the UI events went to.
		static GameObject _over, _pressed, _uiPressObject, _uiPress, _uiDrag;
		static bool _dragging;
		static PointerEventData _pointer;

		/// <summary>The objects under the pointer: the one it is over, then its parents.</summary>
		internal static IEnumerable<GameObject> Under()
		{
			for (var t = _over ? _over.transform : null; t; t = t.parent)
				if (t.gameObject.activeInHierarchy) yield return t.gameObject;
		}

		/// <summary>The first of go and its parents that handles T: every handler there gets the event.</summary>
		static GameObject Target<T>(GameObject go) where T : class
		{
			for (var t = go ? go.transform : null; t; t = t.parent)
				if (t.gameObject.components.Any(c => c is T && c is Behaviour b && b.isActiveAndEnabled)) return t.gameObject;
			return null;
		}

		static void Execute<T>(GameObject target, Action<T> send) where T : class
		{
			if (!target) return;
			foreach (var c in target.components.OfType<T>().ToList())
				if (((Behaviour)(object)c).isActiveAndEnabled) send(c);
		}

		static void SendMouse(GameObject go, string message)
		{
			foreach (var c in go.components.OfType<MonoBehaviour>().ToList())
				if (c.isActiveAndEnabled) Messages.Send(c, message);
		}

		static bool HasCollider(GameObject go)
		{
			return go && go.activeInHierarchy && go.components.OfType<Collider>().Any(c => c.enabled);
		}

		/// <summary>Moves the pointer over an object (or nothing): the one it leaves gets OnMouseExit.</summary>
		public static void PointerOver(GameObject go)
		{
			if (_over != go && HasCollider(_over)) SendMouse(_over, "OnMouseExit");
			_over = go;
		}

		public static void PointerDown(GameObject go)
		{
			PointerOver(go);
			_pointer = new PointerEventData(EventSystem.current) { position = Input.mousePosition, pressPosition = Input.mousePosition };
			_pressed = HasCollider(go) ? go : null;
			if (_pressed) SendMouse(go, "OnMouseDown");
			_uiPressObject = go;
			_dragging = false;
			_uiPress = Target<IPointerDownHandler>(go);
			Execute<IPointerDownHandler>(_uiPress, h => h.OnPointerDown(_pointer));
			_uiPress = _uiPress ?? Target<IPointerClickHandler>(go);
		}

		/// <summary>Moves the pointer by delta pixels, over the given object; a pressed pointer drags.</summary>
		public static void PointerMove(Vector2 delta, GameObject over)
		{
			PointerOver(over);
			Input.mousePosition += (Vector3)delta;
			if (_pointer == null) return;
			_pointer.position = Input.mousePosition;
			_pointer.delta = delta;
			if (!_dragging && (_pointer.position - _pointer.pressPosition).magnitude >= 10)
			{
				_uiDrag = Target<IDragHandler>(_uiPressObject);
				Execute<IBeginDragHandler>(Target<IBeginDragHandler>(_uiPressObject), h => h.OnBeginDrag(_pointer));
				_dragging = true;
			}
			if (_dragging) Execute<IDragHandler>(_uiDrag, h => h.OnDrag(_pointer));
		}

		public static void PointerUp()
		{
			if (_pressed)
			{
				var pressed = _pressed;
				_pressed = null;
				SendMouse(pressed, "OnMouseUp");
				if (_over == pressed) SendMouse(pressed, "OnMouseUpAsButton");
			}
			if (_pointer == null) return;
			var pointer = _pointer;
			_pointer = null;
			Execute<IPointerUpHandler>(Target<IPointerUpHandler>(_uiPressObject), h => h.OnPointerUp(pointer));
			var click = Target<IPointerClickHandler>(_over);
			if (click && click == _uiPress && !(_dragging && _uiDrag != _uiPress))
				Execute<IPointerClickHandler>(click, h => h.OnPointerClick(pointer));
			if (_dragging) Execute<IEndDragHandler>(Target<IEndDragHandler>(_uiPressObject), h => h.OnEndDrag(pointer));
			_dragging = false;
		}

		/// <summary>The key is down during the next frame.</summary>
		public static void KeyDown(KeyCode key) { keys.Add(key); }
	}

	public enum KeyCode { None, Escape, Return, Space, Backspace, A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z }

	public static class Input
	{
		public static Vector3 mousePosition = new Vector3(Screen.width / 2, Screen.height / 2);
		public static Vector3 acceleration;
		public static bool GetKeyDown(KeyCode key) { return Engine.keys.Contains(key); }
	}

	public static class Time
	{
		public static float time { get; internal set; }
		public static float deltaTime { get; internal set; }
		public static float unscaledDeltaTime { get { return deltaTime; } }
		public static float realtimeSinceStartup { get { return time; } }
	}

	public enum ScreenOrientation { Unknown, Portrait, PortraitUpsideDown, LandscapeLeft, LandscapeRight }
	public static class SleepTimeout { public const int NeverSleep = -1; }

	public static class Screen
	{
		public static int width = 1080;
		public static int height = 1920;
		public static int sleepTimeout;
		public static ScreenOrientation orientation = ScreenOrientation.Portrait;
	}

	public static class Application
	{
		public static int targetFrameRate;
		public static bool isPlaying { get { return true; } }
		public static string bundleIdentifier = "com.example.gems";
		public static void OpenURL(string url) { Console.WriteLine("open " + url); }
		public static void Quit() { Engine.quit = true; }
	}

	public static class Debug
	{
		public static void Log(object message) { Console.WriteLine(message); }
		public static void LogWarning(object message) { Console.WriteLine("warning: " + message); }
		public static void LogException(Exception e) { Console.Error.WriteLine(e); }
	}

	public static class Random
	{
		static System.Random _random = new System.Random();
		public static void InitState(int seed) { _random = new System.Random(seed); }
		public static int Range(int min, int max) { return max <= min ? min : _random.Next(min, max); }
		public static float Range(float min, float max) { return min + (float)_random.NextDouble() * (max - min); }
	}
}
