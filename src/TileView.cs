/*
 * Shows a board tile by swapping its mesh for its state, and creates, recolours, removes or
 * receives the gem resting on it.
 */
using UnityEngine;

public class TileView : BaseTileView
{
	public GameObject gemPrefab;

	public Mesh meshUnactive;
	public Mesh meshActive;
	public Mesh meshSelected;
	public Mesh meshSwapped;
	public Mesh meshHighlight;

	TileState _state;
	public override TileState state
	{
		get { return _state; }
		set
		{
			_state = value;
			// Highlighting overrides every state except Selected; a lastSwapped tile shows
			// meshSwapped whether it is Active or Inactive.
			if (isHighlighted && state != TileState.Selected)
			{
				GetComponentInChildren<MeshFilter>().mesh = meshHighlight;
			}
			else
			switch (value)
			{
				case TileState.Active:
					if(!lastSwapped)
						GetComponentInChildren<MeshFilter>().mesh = meshActive;
					else
						GetComponentInChildren<MeshFilter>().mesh = meshSwapped;
					break;
				case TileState.Inactive:
					if(!lastSwapped)
						GetComponentInChildren<MeshFilter>().mesh = meshUnactive;
					else
						GetComponentInChildren<MeshFilter>().mesh = meshSwapped;
					break;
				case TileState.Selected:
					GetComponentInChildren<MeshFilter>().mesh = meshSelected;
					break;
				default:
					GetComponentInChildren<MeshFilter>().mesh = meshSwapped;
					break;
			}
		}
	}

	public override void placeGem(GemColor color)
	{
        if (color == GemColor.None)
        {
            if (gem)
            {
                Destroy(gem.gameObject);
            }
            return;
        }


		if (!gem)
		{
			// With worldPositionStays false, the spawn point becomes a small local offset in front
			// of the tile.
			GameObject go = (GameObject)Instantiate(gemPrefab, Vector3.back * .002f, gemPrefab.transform.rotation);
			go.transform.SetParent(transform, false);
			gem = go.GetComponentInChildren<Gem>();
		}

		gem.changeColor(color);
	}

	public override void takeGem(Gem gem)
	{
		this.gem = gem;
		// Reparenting keeps the gem's world position, so swap animates it from there to just above
		// this tile.
		gem.transform.SetParent(transform);
		gem.swap(transform.position + Vector3.up * .1f);
	}
}
