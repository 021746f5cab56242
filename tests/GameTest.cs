using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts the game as the start program does, on a freshly loaded scene, emptied PlayerPrefs and a
/// seeded Random, and plays it with the program's typed commands.
/// </summary>
public abstract class GameTest
{
	protected readonly StringWriter output = new StringWriter();

	protected GameTest()
	{
		PlayerPrefs.path = Path.Combine(Path.GetTempPath(), "gems-tests-prefs.txt");
		PlayerPrefs.DeleteAll();
		UnityEngine.Random.InitState(1);
		Console.SetOut(output);
		Host.output = output;
		Host.Start();
	}

	/// <summary>Types the commands, one a line.</summary>
	protected void Do(string commands)
	{
		foreach (var line in commands.Split('\n'))
			Host.Execute(line);
	}

	protected static GameObject Go(string path) { return Host.Find(path.Replace("\"", "")); }
	protected static T Get<T>(string path) { return Go(path).GetComponent<T>(); }
	protected static string Text(string path) { return Get<Text>(path).text; }
	protected static bool Active(string path) { return Go(path).activeInHierarchy; }
	protected static Board board { get { return Board.instance; } }
	protected static GameController game { get { return GameController.instance; } }
	protected const string Fields = "\"GUI/Players/Scroll View/Viewport/Container/Container\"";
	protected static string Tile(int x, int y) { return "Board/#" + (9 * y + x); }
	protected static string Mesh(string path) { return Get<MeshFilter>(path).mesh.name; }
	protected static string GemMesh(int x, int y) { return Mesh(Tile(x, y) + "/#0"); }

	protected static bool Playing(string clip)
	{
		return UnityEngine.Object.FindObjectsOfType<AudioSource>().Any(a => a.isPlaying && a.clip.name == clip);
	}

	protected static bool Same(Quaternion a, Quaternion b) { return Math.Abs(a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w) > .9999f; }

	protected static CardView CardOf(Player player)
	{
		return UnityEngine.Object.FindObjectsOfType<CardView>().First(v => v.player == player);
	}

	protected static TileView TileAt(int x, int y) { return Get<TileView>(Tile(x, y)); }

	/// <summary>From the menu to the first move of a match, windows closed.</summary>
	protected void StartMatch(bool elimination = false, string setup = "")
	{
		Do(elimination ? "click GUI/PlayersNumber/ButtonPlayElimination" : "click GUI/PlayersNumber/ButtonPlayNormal");
		Do(setup);
		Do("click GUI/Players/ButtonStart\nclick GUI/StartTip/ButtonOK\nclick GUI/TurnWindow/ButtonOK");
	}

	/// <summary>Places a gem by clicking its colour, then the tile, and waits for the move to be accepted.</summary>
	protected void Place(GemColor color, int x, int y)
	{
		Do("click Gems/" + color + "\nclick " + Tile(x, y) + "\nwait 1.5");
		if (Active("GUI/TurnWindow")) Do("click GUI/TurnWindow/ButtonOK");
	}
}
