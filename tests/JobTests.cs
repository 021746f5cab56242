using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class JobTests : GameTest
{
	[Fact]
	public void Boot()
	{
		Assert.Null(Object.FindObjectOfType<Preloader>());
		Assert.True(Active("GUI/PlayersNumber"));
	}

	[Fact]
	public void MatchACard()
	{
		StartMatch();
		var player = board.currentPlayer;
		Place(GemColor.Red, 5, 4);
		Place(GemColor.Yellow, 6, 4);
		Place(GemColor.Green, 3, 4);
		Place(GemColor.Yellow, 7, 4);
		Place(GemColor.Red, 4, 5);
		Place(GemColor.Yellow, 8, 4);
		Do("click Gems/Red\nclick " + Tile(4, 3) + "\nwait 1.5");
		Do("show HUD");
		Do("show Carousel");
		Do("wait 1");
		Do("show GUI/HUD");
		Do("click GUI/HUD/WinScreen/ButtonContinue");
		Do("show GUI/LeaderBoard");
		System.IO.File.WriteAllText("/tmp/dbg.txt", output.ToString());
	}
}
