/*
 * Plays the game end to end through GameTest's typed commands, with one xunit Fact for each
 * feature. xunit builds a new instance for each test, so each test starts on the fresh scene,
 * PlayerPrefs and Random seed set up by the constructor. Each test then clicks, drags, presses
 * keys and waits. It checks scene objects, the Board and GameController singletons, PlayerPrefs
 * and the captured console output. Tiles are reached as Board/#(9*y+x), so (4,4) is #40, the
 * centre of the 9x9 board. The move sequences depend on the seed dealing the same cards on every
 * run.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>One test for each part of the game, played as a user plays through the start program.</summary>
public class PlayTests : GameTest
{
	/// <summary>
	/// Path prefix of the table objects (gears, table buttons, focus and help buttons), used with
	/// Go and Get like any other path.
	/// </summary>
	const string Bar = "Szorti/Final_Scene/";

	/// <summary>With seed 1 the first player holds the plus-shaped red/green card; the other places yellow.</summary>
	void PlayToAMatch()
	{
		// Turns alternate. The first player puts red at (5,4), green at (3,4) and red at (4,5),
		// around the white centre gem, and the other fills row 4 from x 6 to 8 with yellow.
		Place(GemColor.Red, 5, 4);
		Place(GemColor.Yellow, 6, 4);
		Place(GemColor.Green, 3, 4);
		Place(GemColor.Yellow, 7, 4);
		Place(GemColor.Red, 4, 5);
		Place(GemColor.Yellow, 8, 4);
		// The finishing red at (4,3) does not go through Place, because a win or loss screen shows
		// instead of the turn window. The callers check that screen themselves.
		Do("click Gems/Red\nclick " + Tile(4, 3) + "\nwait 1.8");
	}

	[Fact]
	public void Boot()
	{
		Engine.Reset();
		SceneManager.LoadScene(0);
		// Counted in frames: at 175 the logo still shows and the gear has turned, at 180 the logo
		// is gone, and by 182 the Preloader is destroyed and the player-count menu is active.
		Engine.Run(175);
		Assert.True(Active("Preloader/Logo"));
		Assert.False(Same(Go("Preloader/Gear").transform.rotation, Quaternion.identity));
		Engine.Run(5);
		Assert.False(Active("Preloader/Logo"));
		Engine.Run(2);
		Assert.Null(Object.FindObjectOfType<Preloader>());
		Assert.True(Active("GUI/PlayersNumber"));
	}

	[Fact]
	public void GameSetup()
	{
		// The count starts at 2 and stays within 2 to 3: one plus reaches 3 and disables plus, and
		// one minus returns to 2 and disables minus.
		Do("click GUI/PlayersNumber/Players/Button_plus");
		Assert.Equal("3", Text("GUI/PlayersNumber/Players/Count/Text"));
		Assert.False(Get<Button>("GUI/PlayersNumber/Players/Button_plus").interactable);
		Do("click GUI/PlayersNumber/Players/Button_minus");
		Assert.Equal("2", Text("GUI/PlayersNumber/Players/Count/Text"));
		Assert.False(Get<Button>("GUI/PlayersNumber/Players/Button_minus").interactable);
		Do("click GUI/PlayersNumber/ButtonPlayElimination");
		Assert.Equal("Elimination mode", Text("GUI/Players/Mode"));
		Assert.Equal("Player 2", Get<InputField>(Fields + "/#1/InputField").text);
		// The fifteen-letter name is cut to its first twelve letters, as the turn window shows
		// "Abcdefghijkl". Ticking AI on field #0 makes players[0] an AI.
		Do("type " + Fields + "/#1/InputField Abcdefghijklmno\nclick " + Fields + "/#0/AI");
		Assert.True(game.players[0].isAI);
		Assert.NotEqual(game.players[0].cards[0], game.players[1].cards[0]);
		Do("click GUI/Players/ButtonStart\nclick GUI/StartTip/ButtonOK");
		Assert.Equal("Abcdefghijkl", Text("GUI/TurnWindow/PlayerTurn/Text"));
	}

	[Fact]
	public void StartAMatch()
	{
		Do("click GUI/PlayersNumber/ButtonPlayNormal\nclick GUI/Players/ButtonStart");
		Assert.True(Active("GUI/StartTip"));
		Do("click GUI/StartTip/ButtonOK");
		Assert.Equal(board.currentPlayer.name, Text("GUI/TurnWindow/Tip/PlayerTurn/Text"));
		// The 81 tiles make the 9x9 board. White starts at the centre (4,4), its neighbours (4,5)
		// and (3,4) are active, and the corner (0,0) is not.
		Assert.Equal(81, Go("Board").transform.childCount);
		Assert.Equal("gem White", GemMesh(4, 4));
		Assert.Equal(TileState.Active, TileAt(4, 5).state);
		Assert.Equal(TileState.Active, TileAt(3, 4).state);
		Assert.Equal(TileState.Inactive, TileAt(0, 0).state);
		Assert.Equal(2, Go("Carousel").transform.childCount);
		// Showing the interstitial writes "interstitial shown" to the captured output.
		Assert.Contains("interstitial shown", output.ToString());
		Assert.True(Playing("music game 1") || Playing("music game 2"));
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
		// A tile clicked before a colour only prompts for the colour, and the following colour
		// click places on that tile.
		Do("click " + Tile(5, 4));
		Assert.Equal("Now choose a colour", Text("GUI/BoardTip/Text"));
		Do("click Gems/Red\nwait 1");
		Assert.Equal("gem Red", GemMesh(5, 4));
		// The gem lands within 1 s, but the turn passes only after a further 0.3 s.
		Assert.Same(first, board.currentPlayer);
		Do("wait .3");
		Assert.NotSame(first, board.currentPlayer);
		Assert.Equal(TileState.Active, TileAt(6, 4).state);
		// Before the move 80 cells are empty (81 less the white). After it, gemCount holds 1 Red
		// and 79 None.
		Assert.Equal(1, board.gemCount[GemColor.Red]);
		Assert.Equal(79, board.gemCount[GemColor.None]);
		Do("click GUI/TurnWindow/ButtonOK");
		// The same move by dragging: press on Blue, move over tile (6,4), and after one frame the
		// held gem shows blue. Releasing places it, and the turn passes back to the first player.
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
		// Clicking the white gem and then its red neighbour swaps them, and whiteX follows white
		// to 5.
		Do("click " + Tile(4, 4) + "\nclick " + Tile(5, 4) + "\nwait 1.5\nclick GUI/TurnWindow/ButtonOK");
		Assert.Equal("gem White", GemMesh(5, 4));
		Assert.Equal("gem Red", GemMesh(4, 4));
		Assert.Equal(5, board.whiteX);
		var player = board.currentPlayer;
		// Swapping straight back is refused: the illegal-field sound plays, white stays at (5,4)
		// and the turn does not pass.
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
		// Finishing the card shows the win screen, and one second later the card is matched and
		// its view shows the check.
		Assert.True(Active("GUI/HUD/WinScreen"));
		Do("wait 1");
		Assert.True(card.isMatched);
		Assert.True(CardOf(player).check.gameObject.activeSelf);
		Do("click GUI/HUD/WinScreen/ButtonContinue");
		// Continuing removes the matched card's view, opens the leaderboard with this player first
		// and hides the board.
		Assert.DoesNotContain(Object.FindObjectsOfType<CardView>(), v => v.card == card);
		Assert.True(Active("GUI/LeaderBoard"));
		Assert.Equal(player.name, Text("GUI/LeaderBoard/SettingsContent/Scroll View/Viewport/GameObject/Container/#0/Name"));
		Assert.False(Go("Board").activeSelf);
	}

	[Fact]
	public void EliminationMode()
	{
		StartMatch(true);
		var player = board.currentPlayer;
		var other = game.players.First(p => p != player);
		PlayToAMatch();
		// In elimination mode the same finishing move shows the loss screen, and the player who
		// completed the card ranks 2, behind the other.
		Assert.True(Active("GUI/HUD/LossScreen"));
		Do("wait 1\nclick GUI/HUD/LossScreen/ButtonContinue");
		Assert.Equal(new[] { other, player }, game.rankedPlayers);
		Assert.Equal(new[] { 1, 2 }, game.playerRanks);
		Assert.True(Active("GUI/LeaderBoard"));
		Assert.Equal(other.name, Text("GUI/LeaderBoard/SettingsContent/Scroll View/Viewport/GameObject/Container/#0/Name"));
	}

	[Fact]
	public void BlockedCards()
	{
		StartMatch();
		var player = board.currentPlayer;
		// The counts are set directly so that only 4 of the 80 cells stay empty (4 + 76 = 80). One
		// yellow placement then leaves the first card blocked and shows the loss screen, with the
		// red light and the cross on the card.
		board.gemCount[GemColor.None] = 4;
		board.gemCount[GemColor.Blue] = 76;
		Do("click Gems/Yellow\nclick " + Tile(5, 4) + "\nwait 3");
		Assert.True(player.cards[0].blocked);
		Assert.True(Active("GUI/HUD/LossScreen"));
		Assert.True(CardOf(player).transform.FindChild("RedLight").gameObject.activeSelf);
		Assert.True(CardOf(player).cross.activeSelf);
	}

	[Fact]
	public void AIPlayers()
	{
		// With AI ticked on field #1, the seeded deal gives that player the first move, so no turn
		// window shows and the table's yes button is disabled.
		StartMatch(false, "click " + Fields + "/#1/AI");
		var ai = game.players[1];
		Assert.Same(ai, board.currentPlayer);
		Assert.False(Active("GUI/TurnWindow"));
		Assert.True(Get<TableButton>(Bar + "button_slot_02/button_yes_01/Button_Yes_01").disabled);
		Do("wait 6.5");
		// Within 6.5 s the AI fills one cell, so the 80 empty cells drop to 79.
		Assert.Equal(79, board.gemCount[GemColor.None]);
		// The second match keeps the AI setting. If a human moves first, one gem is placed so that
		// the wait falls on the AI's turn.
		Do("click GUI/TurnWindow/ButtonOK\nkey Escape\nclick GUI/PauseWindow/ButtonMenu");
		StartMatch();
		Assert.True(game.players[1].isAI);
		if (!board.currentPlayer.isAI)
			Place(GemColor.Red, 5, 4);
		int empty = board.gemCount[GemColor.None];
		Do("wait 6.5");
		Assert.Equal(empty - 1, board.gemCount[GemColor.None]);
	}

	[Fact]
	public void Timer()
	{
		Do("click GUI/PlayersNumber/ButtonSettings\nclick GUI/Settings/Timer\nclick GUI/Settings/ButtonsPanel/ButtonReturn");
		StartMatch();
		// With the timer switched on in settings, the time bar shows in the HUD.
		Assert.True(Active("GUI/HUD/TimeBar"));
		var player = board.currentPlayer;
		Do("wait 4");
		Assert.Same(player, board.currentPlayer);
		// After 4 s of the turn the bar reads between 0.1 and 0.3, and by 5.2 s the turn has
		// passed.
		Assert.InRange(Get<Slider>("GUI/HUD/TimeBar").value, .1f, .3f);
		Do("wait 1.2");
		Assert.NotSame(player, board.currentPlayer);
		// A move still waiting when the time runs out is accepted, and the turn passes once.
		Do("click GUI/TurnWindow/ButtonOK\nwait 4\nclick Gems/Red\nclick " + Tile(5, 4) + "\nwait 1.5");
		Assert.Equal(1, board.gemCount[GemColor.Red]);
		Assert.Same(player, board.currentPlayer);
	}

	[Fact]
	public void RotateTheBoard()
	{
		StartMatch();
		Do("click GUI/HUD/ButtonRight");
		Assert.True(Playing("sound rotateBoard"));
		Do("wait 1");
		// Same compares rotations by the absolute dot product, so q and -q count as equal. The
		// board keeps its 90 degree tilt about x, and each button adds 90 about y.
		Assert.True(Same(Quaternion.Euler(90, 90, 0), Go("Board").transform.rotation));
		Assert.True(Same(Quaternion.Euler(0, -180, 0), Go(Bar + "gear_02").transform.rotation));
		Do("click GUI/HUD/ButtonLeft\nwait 1");
		Assert.True(Same(Quaternion.Euler(90, 0, 0), Go("Board").transform.rotation));
		// Dragging the HUD gear 300 to the right turns the board to -90 about y and turns gear_01
		// with it.
		Do("drag GUI/HUD/Gear 300 0");
		Assert.True(Playing("sound gearClink"));
		Do("wait 1");
		Assert.True(Same(Quaternion.Euler(90, -90, 0), Go("Board").transform.rotation));
		Assert.True(Same(Quaternion.Euler(0, -90, 0), Go(Bar + "gear_01").transform.rotation));
	}

	[Fact]
	public void CardCarousel()
	{
		// Three players. The centred card is the one nearest x 0. After the first move it belongs
		// to the next player, players[1], with its Focus and Name children set.
		Do("click GUI/PlayersNumber/Players/Button_plus");
		StartMatch();
		Place(GemColor.Red, 5, 4);
		var player = board.currentPlayer;
		CardView centred() { return Object.FindObjectsOfType<CardView>().OrderBy(v => Mathf.Abs(v.transform.localPosition.x)).First(); }
		Do("wait 1");
		Assert.Same(game.players[1], player);
		Assert.Same(player, centred().player);
		Assert.True(CardOf(player).transform.FindChild("Focus").gameObject.activeSelf);
		Assert.Equal(player.name, CardOf(player).transform.FindChild("Name").GetComponent<Text>().text);
		// One click keeps the centre, dragging 300 to the left centres players[2], and the focus
		// button brings back the current player.
		Do("click Carousel\nwait 1");
		Assert.Same(player, centred().player);
		Do("drag Carousel -300 0\nwait 1");
		Assert.Same(game.players[2], centred().player);
		Do("click " + Bar + "button_focus\nwait 1");
		Assert.Same(player, centred().player);
		// A quick second click beside the centre focuses the card there.
		for (int i = 0; i < 2; i++)
		{
			Input.mousePosition = new Vector3(870, 960);
			Engine.PointerDown(Go("Carousel"));
			Engine.Frame();
			Engine.PointerUp();
		}
		Do("key Escape\nwait 1");
		Assert.Same(game.players[2], centred().player);
		// Two clicks in a row hold the carousel, and the centred card is scaled to 2.
		Do("click Carousel\nclick Carousel\nwait 1");
		Assert.True(Get<Carousel>("Carousel").isHolding);
		Assert.Equal(2, centred().transform.localScale.x, 3);
	}

	[Fact]
	public void RankingAndEnd()
	{
		Do("click GUI/PlayersNumber/Players/Button_plus");
		StartMatch();
		var player = board.currentPlayer;
		// Nine moves from (x, y) pairs. i % 6 == 0 holds at i = 0, 6 and 12, so moves 1, 4 and 7
		// are red, and with three players these all belong to the first player. The red at (8,4)
		// then finishes the card.
		int[] moves = { 5, 4, 4, 5, 4, 6, 6, 4, 4, 3, 4, 2, 7, 4, 3, 4, 2, 4 };
		for (int i = 0; i < moves.Length; i += 2)
			Place(i % 6 == 0 ? GemColor.Red : GemColor.Yellow, moves[i], moves[i + 1]);
		Do("click Gems/Red\nclick " + Tile(8, 4) + "\nwait 3\nclick GUI/HUD/WinScreen/ButtonContinue");
		var ranks = "GUI/LeaderBoard/SettingsContent/Scroll View/Viewport/GameObject/Container";
		Assert.True(Active("GUI/LeaderBoard"));
		// The leaderboard has one row, with rank "1." and the winner's name.
		Assert.Equal(1, Go(ranks).transform.childCount);
		Assert.Equal("1.", Text(ranks + "/#0/Rank"));
		Assert.Equal(player.name, Text(ranks + "/#0/Name"));
		Do("click GUI/LeaderBoard/ButtonsPanel/ButtonContinue");
		Assert.False(Active("GUI/LeaderBoard"));
		Assert.True(Active("Board"));
		Do("click GUI/TurnWindow/ButtonOK\nkey Escape\nclick GUI/PauseWindow/ButtonMenu");
		Assert.True(Active("GUI/PlayersNumber"));
		Assert.False(Active("Board"));
		// The output holds two interstitials: splitting on the phrase gives 3 pieces, less one.
		Assert.Equal(2, output.ToString().Split("interstitial shown").Length - 1);
	}

	[Fact]
	public void Settings()
	{
		Do("click GUI/PlayersNumber/ButtonSettings");
		// Each toggle is clicked once. The prefs, read in the same order, hold 0 for sounds,
		// music, tips and objective and 1 for timer and accept. The -1 default catches a key that
		// was never written.
		foreach (var toggle in new[] { "Sounds", "Music", "Tips", "Timer", "Objective", "Accept" })
			Do("click GUI/Settings/" + toggle);
		Assert.Equal(new[] { 0, 0, 0, 1, 0, 1 }, new[] { "gameSounds", "gameMusic", "moves", "timer", "objective", "accept" }.Select(k => PlayerPrefs.GetInt(k, -1)));
		Assert.False(Get<SoundManager>("SoundManager").SoundsOn);
		Assert.False(Playing("music menu"));
		Do("click GUI/Settings/ButtonsPanel/ButtonReturn\nclick GUI/PlayersNumber/ButtonSettings");
		Assert.False(Get<Toggle>("GUI/Settings/Sounds").isOn);
		Assert.True(Get<Toggle>("GUI/Settings/Accept").isOn);
		Assert.Equal("toggle off", Get<Image>("GUI/Settings/Sounds").sprite.name);
		// Revert screen turns the orientation to portrait upside down.
		Do("click GUI/Settings/ButtonRevertScreen");
		Assert.Equal(ScreenOrientation.PortraitUpsideDown, Screen.orientation);
		Do("click GUI/Settings/ButtonsPanel/ButtonReturn\nclick GUI/PlayersNumber/ButtonPlayNormal\nclick GUI/Players/ButtonStart");
		// After these settings, Start skips the start tip and opens the turn window directly.
		Assert.False(Active("GUI/StartTip"));
		Assert.True(Active("GUI/TurnWindow"));
	}

	[Fact]
	public void Language()
	{
		// Choosing DE relabels the menu at once and is still selected when settings reopen. The
		// flags act as a group, so EN turns off.
		Do("click GUI/PlayersNumber/ButtonSettings\nclick GUI/Settings/Language/Flags/DE");
		Assert.Equal("Normal spielen", Text("GUI/PlayersNumber/ButtonPlayNormal/Text"));
		Do("click GUI/Settings/ButtonsPanel/ButtonReturn\nclick GUI/PlayersNumber/ButtonSettings");
		Assert.True(Get<Toggle>("GUI/Settings/Language/Flags/DE").isOn);
		Assert.False(Get<Toggle>("GUI/Settings/Language/Flags/EN").isOn);
		Do("click GUI/Settings/Language/Flags/JP");
		Assert.Equal("font JP", Get<Text>("GUI/Settings/Title").font.name);
		// Dragging the flag row 150 to the right moves KO to the first child, and JP stays
		// selected.
		Do("drag GUI/Settings/Language/Flags/EN 150 0");
		Assert.Equal("KO", Go("GUI/Settings/Language/Flags").transform.GetChild(0).name);
		Assert.True(Get<Toggle>("GUI/Settings/Language/Flags/JP").isOn);
		// A click on the flag row selects the flag under the pointer, here FR, set with
		// PointerOver.
		Engine.PointerOver(Go("GUI/Settings/Language/Flags/FR"));
		Get<FlagCarousel>("GUI/Settings/Language/Flags").OnPointerClick(new PointerEventData(EventSystem.current));
		Assert.Equal(LanguageCode.FR, I18N.instance.gameLang);
	}

	[Fact]
	public void SoundAndMusic()
	{
		Assert.True(Playing("music menu"));
		Do("click GUI/PlayersNumber/ButtonPlayNormal");
		Assert.True(Playing("sound uiButton"));
		Do("click GUI/Players/ButtonStart\nclick GUI/StartTip/ButtonOK\nclick GUI/TurnWindow/ButtonOK\nwait 1");
		// Once the match starts, the menu music stops and the crowd and one of the two game tracks
		// play. After 18.5 s more the other track is playing.
		Assert.False(Playing("music menu"));
		Assert.True(Playing("crowd"));
		var first = Playing("music game 1") ? "music game 1" : "music game 2";
		Do("wait 18.5");
		Assert.True(Playing(first == "music game 1" ? "music game 2" : "music game 1"));
		SoundManager.Play("win");
		SoundManager.Play("laugh");
		// Two sounds started one after the other both play, so the second does not cut off the
		// first.
		Assert.True(Playing("sound win") && Playing("sound laugh"));
		Do("wait 1\nclick " + Bar + "menu_help_01/button_help_01");
		Assert.True(Active("GUI/Help"));
		Assert.True(Playing("sound uiButton"));
	}

	[Fact]
	public void PauseAndExit()
	{
		Do("click GUI/PlayersNumber/ButtonSettings\nclick GUI/Settings/Accept\nclick GUI/Settings/ButtonsPanel/ButtonReturn");
		StartMatch();
		// With Accept switched on, the turn window shows the accept tip.
		Assert.True(Go("GUI/TurnWindow/Tip/AcceptTip").activeSelf);
		Do("click Gems/Red\nclick " + Tile(5, 4) + "\nkey Escape");
		// The first Escape removes the pending gem from tile (5,4) instead of pausing, and only
		// the second Escape opens the pause window.
		Assert.Equal(0, Go(Tile(5, 4)).transform.childCount);
		Assert.False(Active("GUI/PauseWindow"));
		Do("key Escape");
		Assert.True(Active("GUI/PauseWindow"));
		Do("click GUI/PauseWindow/ButtonResume");
		Assert.False(Active("GUI/PauseWindow"));
		Do("key Escape\nclick GUI/PauseWindow/ButtonMenu\nclick GUI/PlayersNumber/ButtonExit\nclick GUI/ExitWindow/ButtonYes");
		// Menu, then Exit, then Yes ends with Engine.quit set.
		Assert.True(Engine.quit);
	}

	[Fact]
	public void RateAndFullGame()
	{
		game.rateWindowFreq = 1;
		StartMatch();
		Do("key Escape\nclick GUI/PauseWindow/ButtonMenu");
		// With rateWindowFreq at 1, the first return to the menu shows the rate window and hides
		// the exit button.
		Assert.True(Active("GUI/RateUs"));
		Assert.False(Active("GUI/PlayersNumber/ButtonExit"));
		Do("click GUI/RateUs/ButtonRate");
		Assert.Equal(1, PlayerPrefs.GetInt("isRated"));
		// Rating stores isRated as 1 and writes the market link for the bundle identifier to the
		// output.
		Assert.Contains("open market://details?id=" + Application.bundleIdentifier, output.ToString());
		Assert.True(Active("GUI/PlayersNumber/ButtonExit"));
		StartMatch();
		Do("key Escape\nclick GUI/PauseWindow/ButtonMenu\nclick GUI/PlayersNumber/ButtonFullGame");
		Assert.False(Active("GUI/RateUs"));
		// The second return to the menu shows no rate window. Full game writes a market link too,
		// so two links split the output into 3 pieces.
		Assert.Equal(3, output.ToString().Split("open market://details?id=").Length);
	}

	[Fact]
	public void Shake()
	{
		StartMatch();
		Place(GemColor.Red, 5, 4);
		var gems = Object.FindObjectsOfType<Rigidbody>();
		var before = gems.Select(g => g.velocity).ToArray();
		Do("key S");
		// Key S changes the velocity of every rigidbody recorded before it.
		Assert.All(gems.Zip(before), p => Assert.NotEqual(p.Second, p.First.velocity));
		Do("wait 1");
		before = gems.Select(g => g.velocity).ToArray();
		// A changed Input.acceleration also changes every velocity within 0.1 s.
		Input.acceleration = new Vector3(0, 0, 1);
		Do("wait .1");
		Assert.All(gems.Zip(before), p => Assert.NotEqual(p.Second, p.First.velocity));
	}

	[Fact]
	public void TextAndInputHelpers()
	{
		Do("click GUI/PlayersNumber/ButtonPlayNormal\nclick " + Fields + "/#1/AI");
		Assert.True(Get<Toggle>(Fields + "/#1/AI").isOn);
		// Dragging on a toggle inside the scroll view leaves it on and moves the container 100 up.
		Do("drag " + Fields + "/#1/AI 0 100");
		Assert.True(Get<Toggle>(Fields + "/#1/AI").isOn);
		Assert.Equal(100, Get<RectTransform>(Fields).anchoredPosition.y);
		Do("type " + Fields + "/#0/InputField Abcdefghijkl\nclick GUI/Players/ButtonStart\nclick GUI/StartTip/ButtonOK\nwait 1");
		var name = CardOf(game.players[0]).transform.FindChild("Name").GetComponent<Text>();
		// The twelve-letter name is cut to six letters plus "...".
		Assert.Equal("Abcdef...", name.text);
		// A box 20 wide fits no letter, so even "Abc" becomes "..." by the next frame.
		name.GetComponent<RectTransform>().sizeDelta = new Vector2(20, 30);
		name.text = "Abc";
		Do("wait .1");
		Assert.Equal("...", name.text);
		Assert.Equal("60", Text("GUI/HUD/FPS"));
		Assert.False(Active("GUI/TurnWindow/Tip/AcceptTip"));
		Engine.PointerDown(Go("Gems/Blue"));
		Engine.PointerMove(new Vector2(0, 60), Go(Tile(4, 5)));
		Engine.Frame();
		// While the gem is dragged over tile (4,5), its shadow lies at the tile's x and at y 0.
		var shadow = Go("HoldedGemShadow").transform.position;
		Assert.Equal(Go(Tile(4, 5)).transform.position.x, shadow.x, 3);
		Assert.Equal(0, shadow.y);
		Engine.PointerUp();
	}
}
