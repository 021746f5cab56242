// The start: does the engine's part. It loads scene 0, runs frames of 1/60 s and delivers typed
// commands, one a line, as the engine would deliver touches and keys:
//   click PATH | drag PATH DX DY | drop PATH TARGET | type PATH TEXT | key NAME | wait SECONDS | show [PATH]
// A PATH is names from a root object joined by '/'; a step #N picks a child by index.
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Host
{
	public const float Frame = 1 / 60f;
	public static TextWriter output = Console.Out;

	public static void Main()
	{
		Start();
		string line;
		while (!Engine.quit && (line = Console.ReadLine()) != null)
			Execute(line);
	}

	/// <summary>Loads scene 0 and runs frames until its preloader has handed over to scene 1.</summary>
	public static void Start()
	{
		Scenes.Register();
		Engine.Reset();
		SceneManager.LoadScene(0);
		for (int i = 0; i < 600 && UnityEngine.Object.FindObjectOfType<Preloader>(); i++)
			Engine.Frame(Frame);
		Engine.Run(5, Frame);
	}

	public static void Execute(string line)
	{
		// A PATH with spaces is written in double quotes; TEXT is the rest of the line.
		var tokens = Regex.Matches(line, "(?:\"[^\"]*\"|[^\\s\"])+").Cast<Match>().ToArray();
		var words = tokens.Select(m => m.Value.Replace("\"", "")).ToArray();
		if (words.Length == 0 || words[0].StartsWith("#")) return;
		// Each touch starts at the middle of the screen.
		Input.mousePosition = new Vector3(Screen.width / 2, Screen.height / 2);
		try
		{
			switch (words[0])
			{
				case "click":
					Engine.PointerDown(Find(words[1]));
					Engine.Frame(Frame);
					Engine.PointerUp();
					break;
				case "drag":
					var delta = words.Skip(2).Select(float.Parse).ToArray();
					var go = Find(words[1]);
					Engine.PointerDown(go);
					for (int i = 0; i < 10; i++)
					{
						Engine.PointerMove(new Vector2(delta[0], delta[1]) * .1f, go);
						Engine.Frame(Frame);
					}
					Engine.PointerUp();
					break;
				case "drop":
					Engine.PointerDown(Find(words[1]));
					Engine.Frame(Frame);
					var target = Find(words[2]);
					for (int i = 0; i < 5; i++)
					{
						Engine.PointerMove(new Vector2(0, 20), target);
						Engine.Frame(Frame);
					}
					Engine.PointerUp();
					break;
				case "type":
					var field = Find(words[1]).GetComponent<InputField>();
					field.text = tokens.Length > 2 ? line.Substring(tokens[2].Index).Trim() : "";
					field.onEndEdit.Invoke(field.text);
					break;
				case "key":
					Engine.KeyDown((KeyCode)Enum.Parse(typeof(KeyCode), words[1]));
					break;
				case "wait":
					Engine.Run((int)Math.Round(float.Parse(words[1]) / Frame), Frame);
					return;
				case "show":
					foreach (var root in words.Length > 1 ? new[] { Find(words[1]) } : Engine.Roots())
						Show(root.transform, "");
					return;
				default:
					output.WriteLine("unknown command: " + words[0]);
					return;
			}
		}
		catch (Exception e) when (e is ArgumentException || e is IndexOutOfRangeException || e is FormatException)
		{
			output.WriteLine(e.Message);
			return;
		}
		Engine.Run(5, Frame);
	}

	/// <summary>The object at PATH: names from a root joined by '/', a step #N is the child at index N.</summary>
	public static GameObject Find(string path)
	{
		var steps = path.Split('/');
		var t = Engine.Roots().FirstOrDefault(g => g.name == steps[0])?.transform;
		foreach (var step in steps.Skip(1))
		{
			if (!t) break;
			t = step.StartsWith("#") ? t.GetChild(int.Parse(step.Substring(1))) : t.FindChild(step);
		}
		if (!t) throw new ArgumentException("no object at " + path);
		return t.gameObject;
	}

	/// <summary>Prints the active objects under t with what a player would see of them.</summary>
	static void Show(Transform t, string indent)
	{
		if (!t.gameObject.activeSelf) return;
		var seen = t.name;
		var text = t.GetComponent<Text>();
		if (text) seen += " \"" + text.text + "\"";
		var field = t.GetComponent<InputField>();
		if (field) seen += " [" + field.text + "]";
		var toggle = t.GetComponent<Toggle>();
		if (toggle) seen += toggle.isOn ? " (on)" : " (off)";
		var button = t.GetComponent<Button>();
		if (button && !button.interactable) seen += " (not interactable)";
		var slider = t.GetComponent<Slider>();
		if (slider) seen += " value " + slider.value.ToString("0.00");
		var mesh = t.GetComponent<MeshFilter>();
		if (mesh && mesh.mesh) seen += " <" + mesh.mesh.name + ">";
		foreach (var audio in t.GetComponents<AudioSource>())
			if (audio.isPlaying) seen += " playing " + audio.clip.name;
		output.WriteLine(indent + seen);
		for (int i = 0; i < t.childCount; i++)
			Show(t.GetChild(i), indent + "  ");
	}
}
