/*
 * Tests game rules through GameTest, whose Do runs scripted click, drag and wait commands on scene
 * paths. One test checks card pattern fitting directly. The others use the UI to set options,
 * start a match and place gems. They then inspect tiles, the current player, ranks, fonts and
 * saved prefs. Settings and CloseSettings open and close the settings panel, so options are
 * toggled before StartMatch.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class RuleTests : GameTest
{
	const string Settings = "click GUI/PlayersNumber/ButtonSettings";
	const string CloseSettings = "click GUI/Settings/ButtonsPanel/ButtonReturn";

	/// <summary>
	/// Entry i of patternX and patternY is the offset of the card's gem i from the anchor tile, and
	/// offset 0 is the anchor itself.
	/// </summary>
	static Card NewCard(GemColor c1, GemColor c2, int[] px, int[] py)
	{
		return new Card { color1 = c1, color2 = c2, patternX = px, patternY = py };
	}

	[Fact]
	public void CardFitsInEachQuarterTurnButNotOffTheBoard()
	{
		// An L: no quarter-turn of it looks like another. Around (6,6), turns 0, 1 and 3 reach the edges.
		var card = NewCard(GemColor.Red, GemColor.Yellow, new[] { 0, 0, 0, 1, 2 }, new[] { 0, 1, 2, 0, 0 });
		int[] px = card.patternX, py = card.patternY;
		for (int turn = 0; turn < 4; turn++)
		{
			var map = new GemColor[9, 9];
			for (int i = 0; i < 5; i++)
				map[6 + px[i], 6 + py[i]] = i == 0 ? GemColor.White : i % 2 == 0 ? GemColor.Red : GemColor.Yellow;
			Assert.True(card.checkCard(ref map, 6, 6), "quarter-turn " + turn);
			int[] nx = new int[5], ny = new int[5];
			// Each pass maps (x, y) to (y, -x). The foot (2, 0) becomes (0, -2), then (-2, 0), so
			// every turn is checked from anchor (6, 6).
			for (int i = 0; i < 5; i++) { nx[i] = py[i]; ny[i] = -px[i]; }
			px = nx; py = ny;
		}
		// The L's corner on the right edge: its foot (9,4), (10,4) is off the board.
		var edge = new GemColor[9, 9];
		edge[8, 4] = GemColor.White;
		edge[8, 5] = GemColor.Red;
		edge[8, 6] = GemColor.Yellow;
		// Only three in-board gems are set, and the map has no index 9 or 10.
		Assert.False(card.checkCard(ref edge, 8, 4));
	}

	[Fact]
	public void CardBlockedAndPlayerState()
	{
		StartMatch();
		var a = NewCard(GemColor.Red, GemColor.Green, new int[5], new int[5]);
		var b = NewCard(GemColor.Blue, GemColor.Yellow, new int[5], new int[5]);
		var player = new Player { cards = new[] { a, b } };
		// The cards are never edited afterwards. Their blocked state changes only because these
		// board counts change.
		var count = board.gemCount;
		count[GemColor.None] = 1; count[GemColor.Red] = 2; count[GemColor.Green] = 1;
		count[GemColor.Blue] = 5; count[GemColor.Yellow] = 0;
		Assert.False(a.blocked);
		Assert.False(player.blocked);
		// One blocked card is enough to make the player blocked. Card b stays unblocked even
		// though Yellow is already 0.
		count[GemColor.Green] = 0;
		Assert.True(a.blocked);
		Assert.False(b.blocked);
		Assert.True(player.blocked);
		Assert.True(player.active);
		Assert.Equal(2, player.activeCardsCount);
		// A matched card drops out of activeCardsCount. The player stops being active only when
		// both cards are matched.
		a.isMatched = true;
		Assert.True(player.active);
		Assert.Equal(1, player.activeCardsCount);
		b.isMatched = true;
		Assert.False(player.active);
		Assert.Equal(0, player.activeCardsCount);
	}

	[Fact]
	public void InactiveTileTakesNoGem()
	{
		StartMatch();
		var player = board.currentPlayer;
		Assert.Equal("tile Inactive", Mesh(Tile(0, 0)));
		// Tile (0, 0) shows the Inactive mesh. A click on it with Red chosen adds no gem child,
		// keeps the same player and opens no turn window.
		Do("click Gems/Red\nclick " + Tile(0, 0) + "\nwait 3");
		Assert.Equal(0, Go(Tile(0, 0)).transform.childCount);
		Assert.Same(player, board.currentPlayer);
		Assert.False(Active("GUI/TurnWindow"));
	}

	[Fact]
	public void DragIsTurnedWithTheBoard()
	{
		StartMatch();
		Place(GemColor.Green, 3, 4);
		Place(GemColor.Blue, 3, 5);
		// Unrotated, a drag to the right swaps with x - 1.
		Do("drag " + Tile(4, 4) + " 100 0\nwait 1.5\nclick GUI/TurnWindow/ButtonOK");
		Assert.Equal("gem White", GemMesh(3, 4));
		Assert.Equal("gem Green", GemMesh(4, 4));
		// A quarter turn left with the gear: a drag to the left swaps with y + 1.
		Do("drag GUI/HUD/Gear 300 0\nwait 1\ndrag " + Tile(3, 4) + " -100 0\nwait 1.5");
		// White moves from (3, 4) to (3, 5) and Blue to (3, 4). Green, which is off the swap,
		// stays on (4, 4).
		Assert.Equal("gem White", GemMesh(3, 5));
		Assert.Equal("gem Blue", GemMesh(3, 4));
		Assert.Equal("gem Green", GemMesh(4, 4));
	}

	/// <summary>Three players; with seed 1 the first holds the red/blue line and fills it leftwards from the white gem.</summary>
	[Theory]
	[InlineData(false, "WinScreen", 1)]
	[InlineData(true, "LossScreen", 3)]
	public void CompletingYourCardRanksYou(bool elimination, string screen, int rank)
	{
		Do("click GUI/PlayersNumber/Players/Button_plus");
		StartMatch(elimination);
		var player = board.currentPlayer;
		// The array holds x, y pairs. Pairs at i = 0, 6 and 12 are red, at (3,4), (2,4) and (1,4),
		// and the rest are yellow.
		int[] moves = { 3, 4, 4, 5, 5, 4, 2, 4, 4, 3, 4, 6, 1, 4, 6, 4, 4, 2 };
		for (int i = 0; i < moves.Length; i += 2)
			Place(i % 6 == 0 ? GemColor.Red : GemColor.Yellow, moves[i], moves[i + 1]);
		// Blue on (0, 4) finishes the line. The screen shown depends on the mode.
		Do("click Gems/Blue\nclick " + Tile(0, 4) + "\nwait 2.5\nclick GUI/HUD/" + screen + "/ButtonContinue");
		Assert.Equal(new[] { player }, game.rankedPlayers);
		// Without elimination, finishing the card ranks the player 1 on the win screen. With
		// elimination, it ranks them 3 on the loss screen.
		Assert.Equal(new[] { rank }, game.playerRanks);
	}

	[Fact]
	public void AcceptModeHoldsTheMoveUntilAcceptedOrReverted()
	{
		// Turns on the Accept option so that a placed gem waits for a yes or no.
		Do(Settings + "\nclick GUI/Settings/Accept\n" + CloseSettings);
		StartMatch();
		var player = board.currentPlayer;
		Do("click Gems/Red\nclick " + Tile(5, 4) + "\nwait 3");
		Assert.Same(player, board.currentPlayer);
		Assert.Equal("gem Red", GemMesh(5, 4));
		// The No button removes the gem and leaves the turn with the same player.
		Do("click Szorti/Final_Scene/button_slot_01/button_no_01/Button_No_01\nwait 1");
		Assert.Equal(0, Go(Tile(5, 4)).transform.childCount);
		Assert.Same(player, board.currentPlayer);
		// A colour clicked while the move waits changes neither the gem nor its count.
		Do("click Gems/Green\nclick " + Tile(5, 4) + "\nclick Gems/Red\nclick Szorti/Final_Scene/button_slot_02/button_yes_01/Button_Yes_01\nwait 1");
		Assert.Equal("gem Green", GemMesh(5, 4));
		// After the earlier revert, Red is back at 0 and only the accepted Green counts.
		Assert.Equal(new[] { 0, 1 }, new[] { board.gemCount[GemColor.Red], board.gemCount[GemColor.Green] });
		Assert.NotSame(player, board.currentPlayer);
		Assert.True(Active("GUI/TurnWindow"));
	}

	[Fact]
	public void LanguageKeepsPlainTextsAndScalesCustomFont()
	{
		// No plain text carries an I18NText in the scene; the player count, given one and then changed by the menu, must survive.
		var count = Get<Text>("GUI/PlayersNumber/Players/Count/Text");
		count.gameObject.AddComponent<I18NText>();
		Do("click GUI/PlayersNumber/Players/Button_plus\n" + Settings + "\nclick GUI/Settings/Language/Flags/JP");
		var title = Get<Text>("GUI/Settings/Title");
		// The count keeps its "3" through the language change. Both texts switch to the JP font at
		// size 18, then back to "font" at 20 for EN.
		Assert.Equal("3", count.text);
		foreach (var t in new[] { count, title })
		{
			Assert.Equal("font JP", t.font.name);
			Assert.Equal(18, t.fontSize);
		}
		Do("click GUI/Settings/Language/Flags/EN");
		Assert.Equal("3", count.text);
		Assert.Equal("Settings", title.text);
		foreach (var t in new[] { count, title })
		{
			Assert.Equal("font", t.font.name);
			Assert.Equal(20, t.fontSize);
		}
	}

	[Fact]
	public void SettingsTogglesReadMissingKeysAsDefaults()
	{
		Do(Settings);
		// When the panel first opens, Timer is off and Sounds and Tips are on.
		Assert.False(Get<Toggle>("GUI/Settings/Timer").isOn);
		Assert.True(Get<Toggle>("GUI/Settings/Sounds").isOn);
		Assert.True(Get<Toggle>("GUI/Settings/Tips").isOn);
		// Closing and reopening the panel keeps Timer on, and the value is stored as 1 under
		// "timer".
		Do("click GUI/Settings/Timer\n" + CloseSettings + "\n" + Settings);
		Assert.True(Get<Toggle>("GUI/Settings/Timer").isOn);
		Assert.Equal(1, PlayerPrefs.GetInt("timer"));
	}
}
