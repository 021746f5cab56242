/*
 * Makes a colour-picker gem work both as a tap target and as a drag source. A press arms it, and
 * moving the pointer off while armed puts its colour into Board.instance.holdedGem. A release
 * clears the held gem and forwards the click to any tile under the pointer. It also reports the
 * chosen or cleared colour through onClick.
 */
using UnityEngine;

public class GemSelect : MonoBehaviour
{
	public delegate void colorDelegate(GemColor color);

	public event colorDelegate onClick;

	private bool _over;
	public GemColor color;
	public GameObject highlight;
	private bool _isHighlighted;
	private bool _isSelected;

	void OnMouseUp()
	{
		if (GameController.instance.gui.anyWindowOpened || Board.instance.isPaused || Board.instance.currentPlayer.isAI)
			return;

		var hits = Physics.RaycastAll(Camera.main.ScreenPointToRay(Input.mousePosition), 1000, ~0, QueryTriggerInteraction.Collide);
		for (int i = 0; i < hits.Length; i++)
		{
			// A release over any GemSelect while this one is selected clears the colour instead of
			// picking it.
			if (hits[i].collider.GetComponent<GemSelect>() && _isSelected)
			{
				SoundManager.Play("markColor");

				Board.instance.holdedGem.setColor(GemColor.None);
				if (onClick != null)
					onClick(GemColor.None);

				_over = false;
				return;
			}
		}

		Board.instance.holdedGem.setColor(GemColor.None);
		bool found = false;

		for (int i = 0; i < hits.Length; i++)
		{
			if (hits[i].collider.GetComponent<BaseTileView>() != null)
			{
				found = true;
				hits[i].collider.GetComponent<BaseTileView>().click();
			}
		}
		// A release that hits no tile reports no colour.
		if (!found && onClick != null)
			onClick(GemColor.None);

		// Still armed means the pointer never left the gem, so a plain tap selects its colour.
		if (_over)
		{
			_over = false;
			SoundManager.Play("markColor");

			if (onClick != null)
				onClick(color);

			Board.instance.deselectTile();
		}
	}

	void OnMouseDown()
	{
		if (GameController.instance.gui.anyWindowOpened || Board.instance.gemPlaced || Board.instance.gemsSwapped || Board.instance.isPaused || Board.instance.currentPlayer.isAI)
			return;

		_over = true;
	}

	void OnMouseExit()
	{
		if (_over)
		{
			Board.instance.holdedGem.setColor(color);
			_over = false;
			Board.instance.deselectTile();

			SoundManager.Play("markColor");
			if (onClick != null)
				onClick(color);
		}
	}

	void Awake()
	{
		isSelected = false;
	}

	public bool isHighlighted
	{
		get
		{
			return _isHighlighted;
		}

		set
		{
		 	_isHighlighted = value;
		}
	}

	public bool isSelected
	{
		get
		{
			return _isSelected;
		}

		set
		{
			_isSelected = value;
			if (value)
				highlight.SetActive(true);
			else
				highlight.SetActive(false);
		}
	}
}
