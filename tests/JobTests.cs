using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>One test for each job in ../shared/JOBS.md, played as a user plays through the start program.</summary>
public class JobTests : GameTest
{
	const string Bar = "Szorti/Final_Scene/";

	/// <summary>With seed 1 the first player holds the plus-shaped red/green card; the other places yellow.</summary>
	void PlayToAMatch()
	{
		Place(GemColor.Red, 5, 4);
		Place(GemColor.Yellow, 6, 4);
		Place(GemColor.Green, 3, 4);
		Place(GemColor.Yellow, 7, 4);
		Place(GemColor.Red, 4, 5);
		Place(GemColor.Yellow, 8, 4);
		Do("click Gems/Red\nclick " + Tile(4, 3) + "\nwait 1.8");
	}

	[Fact]
	public void Boot()
	{
		Engine.Reset();
		SceneManager.LoadScene(0);
		Engine.Run(174);
		Assert.True(Active("Preloader/Logo"));
		Assert.False(Same(Go("Preloader/Gear").transform.rotation, Quaternion.identity));
		Engine.Run(10);
		Assert.Null(Object.FindObjectOfType<Preloader>());
		Assert.True(Active("GUI/PlayersNumber"));
	}

	[Fact]
	public void GameSetup()
	{
		Do("click GUI/PlayersNumber/Players/Button_plus");
		Assert.Equal("3", Text("GUI/PlayersNumber/Players/Count/Text"));
		Assert.False(Get<Button>("GUI/PlayersNumber/Players/Button_plus").interactable);
		Do("click GUI/PlayersNumber/Players/Button_minus");
		Assert.Equal("2", Text("GUI/PlayersNumber/Players/Count/Text"));
		Assert.False(Get<Button>("GUI/PlayersNumber/Players/Button_minus").interactable);
		Do("click GUI/PlayersNumber/ButtonPlayElimination");
		Assert.Equal("Elimination mode", Text("GUI/Players/Mode"));
		Assert.Equal("Player 2", Get<InputField>(Fields + "/#1/InputField").text);
		Do("type " + Fields + "/#0/InputField Abcdefghijklmno\nclick " + Fields + "/#1/AI");
		Assert.True(game.players[1].isAI);
		Assert.NotEqual(game.players[0].cards[0], game.players[1].cards[0]);
		Do("click GUI/Players/ButtonStart\nclick GUI/StartTip/ButtonOK");
		Assert.Equal("Abcdefghijkl", game.players[0].name);
	}

	[Fact]
	public void LongNameIsCutInTheTurnWindow()
	{
		Do("click GUI/PlayersNumber/ButtonPlayNormal");
		Do("type " + Fields + "/#1/InputField Abcdefghijklmno");
		Do("click GUI/Players/ButtonStart\nclick GUI/StartTip/ButtonOK");
		Assert.Equal("Abcdefghijkl", Text("GUI/TurnWindow/PlayerTurn/Text"));
	}

	[Fact]
	public void StartAMatch()
	{
		StartMatch();
		Assert.Equal(81, Go("Board").transform.childCount);
		Assert.Equal("gem White", GemMesh(4, 4));
		Assert.Equal(TileState.Active, TileAt(4, 5).state);
		Assert.Equal(TileState.Active, TileAt(3, 4).state);
		Assert.Equal(TileState.Inactive, TileAt(0, 0).state);
		Assert.Equal(2, Go("Carousel").transform.childCount);
		Assert.Contains("interstitial shown", output.ToString());
		Assert.True(Playing("music game 1") || Playing("music game 2"));
		Assert.True(Playing("crowd"));
	}

	[Fact]
	public void TurnWindowNamesTheFirstPlayerWithTipOnFirstTurn()
	{
		Do("click GUI/PlayersNumber/ButtonPlayNormal\nclick GUI/Players/ButtonStart\nclick GUI/StartTip/ButtonOK");
		Assert.Equal(board.currentPlayer.name, Text("GUI/TurnWindow/Tip/PlayerTurn/Text"));
		Assert.True(Active("GUI/TurnWindow/Tip"));
		Do("click GUI/TurnWindow/ButtonOK");
		Place(GemColor.Red, 5, 4);
		Place(GemColor.Red, 6, 4);
		Assert.False(Active("GUI/TurnWindow/Tip"));
	}

	[Fact]
	public void PlaceAGem()
	{
		StartMatch();
		var first = board.currentPlayer;
		Do("click " + Tile(5, 4));
		Assert.Equal("Now choose a colour", Text("GUI/BoardTip/Text"));
		Do("click Gems/Red\nwait 1");
		Assert.Equal("gem Red", GemMesh(5, 4));
		Assert.Same(first, board.currentPlayer);
		Do("wait .3");
		Assert.NotSame(first, board.currentPlayer);
		Assert.Equal(TileState.Active, TileAt(6, 4).state);
		Assert.Equal(1, board.gemCount[GemColor.Red]);
		Assert.Equal(79, board.gemCount[GemColor.None]);
		Do("click GUI/TurnWindow/ButtonOK");
		Engine.PointerDown(Go("Gems/Blue"));
		Engine.Frame();
		Engine.PointerMove(new Vector2(0, 60), Go(Tile(6, 4)));
		Engine.Frame();
		Assert.Equal("gem Blue", Mesh("HoldedGem/Mesh"));
		Engine.PointerUp();
		Do("wait 1.5");
		Assert.Equal("gem Blue", GemMesh(6, 4));
		Assert.Same(first, board.currentPlayer);
	}

	[Fact]
	public void SwapGems()
	{
		StartMatch();
		Place(GemColor.Red, 5, 4);
		Do("click " + Tile(4, 4) + "\nclick " + Tile(5, 4) + "\nwait 1.5\nclick GUI/TurnWindow/ButtonOK");
		Assert.Equal("gem White", GemMesh(5, 4));
		Assert.Equal("gem Red", GemMesh(4, 4));
		Assert.Equal(5, board.whiteX);
		var player = board.currentPlayer;
		Do("click " + Tile(4, 4) + "\nclick " + Tile(5, 4));
		Assert.True(Playing("sound illegalField"));
		Do("wait 1.5");
		Assert.Equal("gem White", GemMesh(5, 4));
		Assert.Same(player, board.currentPlayer);
	}

	[Fact]
	public void MatchACard()
	{
		StartMatch();
		var player = board.currentPlayer;
		var card = player.cards[0];
		PlayToAMatch();
		Assert.True(Active("GUI/HUD/WinScreen"));
		Do("wait 1");
		Assert.True(card.isMatched);
		Assert.True(CardOf(player).check.gameObject.activeSelf);
		Do("click GUI/HUD/WinScreen/ButtonContinue");
		Assert.DoesNotContain(Object.FindObjectsOfType<CardView>(), v => v.card == card);
		Assert.True(Active("GUI/LeaderBoard"));
		Assert.Equal(player.name, Text("GUI/LeaderBoard/SettingsContent/Scroll View/Viewport/GameObject/Container/#0/Name"));
		Assert.False(Go("Board").activeSelf);
	}
}
