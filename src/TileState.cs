/// <summary>
/// Display states of a board tile, each shown with its own mesh by TileView.
/// </summary>
public enum TileState
{
	Inactive,
	Active,
	Selected
}
