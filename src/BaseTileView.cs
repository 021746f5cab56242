/*
 * Turns mouse input on a board tile into click and drag events that carry the tile's grid
 * coordinates or a direction. A press is only recorded when no GUI window is open, the board is
 * not paused and the current player is not AI. A release with no drag then raises onClick. A drag
 * past the threshold raises onClick first and then onDrag, once per press. Subclasses supply the
 * gem handling and the visual state.
 */
using UnityEngine;

public abstract class BaseTileView : MonoBehaviour {
	public delegate void clickDelegate(int x, int y);
	public delegate void dragDelegate(DragDirection dir);
	public event clickDelegate onClick;
	public event dragDelegate onDrag;

	private bool _lastSwapped;
	public bool lastSwapped {
		get {
			return _lastSwapped;
		}
		set {
			_lastSwapped = value;
			// Assigning state to itself runs the subclass setter again, so the tile can redraw
			// with the new flag.
			state = state;
		}
	}

	private bool _isHighlighted;
	public bool isHighlighted {
		get {
			return _isHighlighted;
		}
		set {
			_isHighlighted = value;
			state = state;
		}
	}

	public void click() {
		if (onClick != null) {
			onClick(x,y);
		}
	}

	private Vector3 _dragStart;
	private bool _isDragged;
	[HideInInspector]
	public int x;
	[HideInInspector]
	public int y;
	[HideInInspector]
	public Board board;
	[HideInInspector]
	public Gem gem;
	private bool _isPressed;
	public float dragTollerance;
	
	protected virtual void Awake() {
		state = TileState.Inactive;
	}

	void OnMouseDown() {
		if (GameController.instance.gui.anyWindowOpened || Board.instance.isPaused || Board.instance.currentPlayer.isAI) {
			return;
		}
		// These fields start a fresh gesture, and a later drag or release acts only on a press
		// accepted here.
		_isPressed = true;
		_isDragged = false;
		GameController.instance.isPressed = true;
		_dragStart = Input.mousePosition;
	}

	void OnMouseUp () {
		if (_isPressed && !_isDragged && onClick!=null && !Board.instance.isPaused) {
			_isPressed = false;
			onClick(x, y);
		}
	}

	void OnMouseDrag() {
		if (!_isPressed || _isDragged || Board.instance.isPaused || Board.instance.currentPlayer.isAI) {
			return;
		}
		var vec = Input.mousePosition - _dragStart;
		// The larger absolute offset picks the axis. A drag with equal x and y parts counts as
		// vertical.
		if ((vec.x > 0 ? vec.x : -vec.x) > (vec.y > 0 ? vec.y : -vec.y)) {
			// The threshold is a fraction of screen width on both axes. With width 1000 and
			// dragTollerance 0.05, the mouse must move more than 50 pixels. onClick fires before
			// onDrag, so listeners see the tile selected before they get the direction.
			if (vec.x > (Screen.width*dragTollerance)) {
                if (onClick != null) {
                    onClick(x, y);
                }
                // Setting _isDragged blocks further drag events until the next press and
                // suppresses the click on release.
                _isDragged = true;
				if (onDrag != null) {
					onDrag(DragDirection.Right);
				}
			} else {
				if (vec.x < -(Screen.width*dragTollerance)) {
					if (onClick != null) {
						onClick(x, y);
					}
					_isDragged = true;
					if (onDrag != null) {
						onDrag(DragDirection.Left);
					}
				}
			}
		} else {
			if (vec.y > (Screen.width*dragTollerance)) {
				if (onClick != null) {
					onClick(x, y);
				}
				_isDragged = true;
				if (onDrag != null) {
					onDrag(DragDirection.Up);
				}
			} else {
				if (vec.y < -(Screen.width*dragTollerance)) {
					if (onClick != null) {
						onClick(x, y);
					}
					_isDragged = true;
					if (onDrag != null) {
						onDrag(DragDirection.Down);
					}
				}
			}
		}
	}

	public abstract void takeGem(Gem gem);

	public abstract void placeGem(GemColor color);

	public abstract TileState state { get; set; }
}
