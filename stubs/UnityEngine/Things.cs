// Stand-in for the Unity engine: assets, rendering, audio and physics parts, which keep what is set on
// them and draw or play nothing; PlayerPrefs, Resources and scenes.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace UnityEngine
{
	public class Mesh : Object { }
	public class Sprite : Object { }
	public class Texture : Object { }
	public enum FilterMode { Point, Bilinear, Trilinear }

	public class Texture2D : Texture
	{
		readonly Color[] _pixels;
		public readonly int width, height;
		public FilterMode filterMode;
		public Texture2D(int width, int height) { this.width = width; this.height = height; _pixels = new Color[width * height]; }
		/// <summary>
		/// Coordinates at or past the width or height are ignored here, whereas Unity clamps or
		/// repeats them according to the texture's wrap mode.
		/// </summary>
		public void SetPixel(int x, int y, Color color) { if (x < width && y < height) _pixels[y * width + x] = color; }
		public void Apply() { }
	}

	public class Material : Object
	{
		readonly Dictionary<string, Texture> _textures = new Dictionary<string, Texture>();
		public void SetTexture(string property, Texture texture) { _textures[property] = texture; }
	}

	public class MeshFilter : Component
	{
		public Mesh mesh;
		public Mesh sharedMesh { get { return mesh; } set { mesh = value; } }
	}

	public class Renderer : Component
	{
		public bool enabled = true;
		public Material sharedMaterial;
	}
	public class MeshRenderer : Renderer { }

	public class Collider : Component { public bool enabled = true; }
	public class BoxCollider : Collider { }

	public enum ForceMode { Force, Acceleration, Impulse, VelocityChange }
	public class Rigidbody : Component
	{
		public bool isKinematic;
		public Vector3 velocity;
		/// <summary>
		/// The force goes straight into velocity whatever the mode, with no mass or time step,
		/// unlike Unity, which scales it by mass and frame time according to the ForceMode.
		/// </summary>
		public void AddForce(Vector3 force, ForceMode mode) { velocity += force; }
	}

	public class ParticleSystem : Component
	{
		public bool isPlaying { get; private set; }
		public void Play() { isPlaying = true; }
		public void Stop() { isPlaying = false; }
		public void Clear() { }
	}

	public class Animator : Behaviour
	{
		readonly Dictionary<string, bool> _bools = new Dictionary<string, bool>();
		public string state;
		public bool isInitialized { get { return isActiveAndEnabled; } }
		public void SetBool(string name, bool value) { _bools[name] = value; }
		public void Play(string stateName, int layer, float normalizedTime) { state = stateName; }
	}

	public class AudioClip : Object { public float length = 1; }

	/// <summary>Plays a clip for its length, or until stopped; one that plays on awake starts when enabled.</summary>
	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1;
		public bool loop;
		public bool playOnAwake;
		bool _playing;
		float _start;

		public bool isPlaying { get { return _playing && isActiveAndEnabled && clip && (loop || Time.time - _start < clip.length); } }
		public void Play() { _playing = true; _start = Time.time; }
		public void Stop() { _playing = false; }
		void OnEnable() { if (playOnAwake) Play(); }
		void OnDisable() { Stop(); }
	}

	public class Camera : Behaviour
	{
		public float orthographicSize = 5;
		public float aspect = 9f / 16;
		public static Camera main { get { return Object.FindObjectsOfType<Camera>().FirstOrDefault(c => c.tag == "MainCamera"); } }
		/// <summary>
		/// The ray keeps the screen position as its origin and has a zero direction, unlike Unity,
		/// which maps the point into world space.
		/// </summary>
		public Ray ScreenPointToRay(Vector3 position) { return new Ray { origin = position }; }
	}

	public struct Ray { public Vector3 origin, direction; }

	public struct RaycastHit
	{
		public Collider collider;
		public Vector3 point;
	}

	public struct LayerMask
	{
		public int value;
		public static implicit operator int(LayerMask mask) { return mask.value; }
		public static implicit operator LayerMask(int value) { return new LayerMask { value = value }; }
		/// <summary>
		/// Every name gives -1 in this stub, unlike Unity, which returns the index of a defined
		/// layer.
		/// </summary>
		public static int NameToLayer(string name) { return -1; }
	}

	public enum QueryTriggerInteraction { UseGlobal, Ignore, Collide }

	/// <summary>There is no geometry: a ray hits the enabled colliders that the pointer is over.</summary>
	public static class Physics
	{
		public static RaycastHit[] RaycastAll(Ray ray, float maxDistance, int layerMask, QueryTriggerInteraction query = QueryTriggerInteraction.UseGlobal)
		{
			// Distance, layer mask and trigger setting are ignored, and each hit point is the
			// collider's transform position.
			return Engine.Under().SelectMany(g => g.components.OfType<Collider>()).Where(c => c.enabled)
				.Select(c => new RaycastHit { collider = c, point = c.transform.position }).ToArray();
		}

		public static bool Raycast(Ray ray, out RaycastHit hit, float maxDistance, int layerMask)
		{
			var hits = RaycastAll(ray, maxDistance, layerMask);
			hit = hits.FirstOrDefault();
			return hits.Length > 0;
		}
	}

	public enum FontStyle { Normal, Bold, Italic, BoldAndItalic }
	public struct CharacterInfo { public int advance; }

	/// <summary>Every character has the same advance: half the size asked for.</summary>
	public class Font : Object
	{
		public int fontSize = 16;
		public void RequestCharactersInTexture(string characters, int size, FontStyle style) { }
		public bool GetCharacterInfo(char ch, out CharacterInfo info, int size = 0, FontStyle style = FontStyle.Normal)
		{
			info = new CharacterInfo { advance = (size > 0 ? size : fontSize) / 2 };
			return true;
		}
	}

	public class TextAsset : Object { public string text; }

	public class ScriptableObject : Object
	{
		public static T CreateInstance<T>() where T : ScriptableObject, new() { return new T(); }
	}

	/// <summary>Reads Resources/PATH.txt as a TextAsset, or Resources/PATH.json into a ScriptableObject.</summary>
	public static class Resources
	{
		static readonly JsonSerializerOptions _json = new JsonSerializerOptions { IncludeFields = true, Converters = { new JsonStringEnumConverter() } };

		public static T Load<T>(string path) where T : Object
		{
			var file = Path.Combine(AppContext.BaseDirectory, "Resources", path);
			if (typeof(T) == typeof(TextAsset))
				return File.Exists(file + ".txt") ? (T)(Object)new TextAsset { name = path, text = File.ReadAllText(file + ".txt") } : null;
			if (!File.Exists(file + ".json")) return null;
			var asset = JsonSerializer.Deserialize<T>(File.ReadAllText(file + ".json"), _json);
			asset.name = path;
			return asset;
		}
	}

	/// <summary>Kept in a file, so that settings outlive a run.</summary>
	public static class PlayerPrefs
	{
		public static string path = Path.Combine(AppContext.BaseDirectory, "playerprefs.txt");
		static Dictionary<string, string> _values;
		static string _loaded;

		static Dictionary<string, string> values
		{
			get
			{
				if (_values == null || _loaded != path)
				{
					_loaded = path;
					_values = File.Exists(path) ? File.ReadAllLines(path).Select(l => l.Split('=', 2)).ToDictionary(p => p[0], p => p[1]) : new Dictionary<string, string>();
				}
				return _values;
			}
		}

		public static int GetInt(string key, int defaultValue = 0) { return values.TryGetValue(key, out var v) ? int.Parse(v) : defaultValue; }
		/// <summary>
		/// Each write goes to the file at once, whereas Unity writes on quit or on Save.
		/// </summary>
		public static void SetInt(string key, int value) { values[key] = value.ToString(); Save(); }
		public static void DeleteAll() { values.Clear(); Save(); }
		public static void Save() { File.WriteAllLines(path, values.Select(p => p.Key + "=" + p.Value)); }
	}
}

namespace UnityEngine.SceneManagement
{
	public enum LoadSceneMode { Single, Additive }

	public static class SceneManager
	{
		/// <summary>Builds the scene that the host registered under that index.</summary>
		public static AsyncOperation LoadSceneAsync(int index, LoadSceneMode mode)
		{
			if (mode == LoadSceneMode.Single)
				foreach (var go in Engine.objects.Where(g => !g.transform.parent && g.scene >= 0).ToList())
					Object.Destroy(go);
			Engine.Build(index);
			// The scene is already built when this returns, unlike Unity, which loads over later
			// frames.
			return new AsyncOperation { isDone = true };
		}

		public static void LoadScene(int index) { LoadSceneAsync(index, LoadSceneMode.Single); }

		/// <summary>Destroys the scene's objects, but those kept by DontDestroyOnLoad.</summary>
		public static bool UnloadScene(int index)
		{
			foreach (var go in Engine.objects.Where(g => !g.transform.parent && g.scene == index).ToList())
				Object.Destroy(go);
			return true;
		}
	}
}
