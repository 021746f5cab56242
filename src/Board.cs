/*
 * Runs one match of a gem-placing board game. OnEnable builds a _w by _h grid of GemColor values
 * (tiles), mirrored by BaseTileView objects, puts the white gem in the centre and picks a random
 * starting player. On each turn a player either places a coloured gem on an empty active tile or
 * swaps two neighbouring gems: _selectTile and _selectColor record the pending move, and
 * _acceptMove commits it after a short delay or when the apply button is pressed, then checks card
 * patterns against the board. Matched cards are queued in _machedCards and played out by the state
 * machine in Update; EndWin ranks players through _checkNormal or _checkElimination and passes the
 * turn on with _nextPlayer. Update also runs the turn timer, board dragging and rotation
 * animation, and gem shaking, while _doAI and the scoring helpers at the end play computer turns
 * through the same _selectTile and _selectColor entry points.
 */
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class Board : MonoBehaviour
{
	/// <summary>
	/// Instance Variable
	/// </summary>
	private static Board _instance;
	/// <summary>
	/// Lazily finds the scene's Board and caches it. Unity's boolean test treats a destroyed object
	/// as false, so after the board is destroyed the next access runs FindObjectOfType again.
	/// </summary>
	public static Board instance
	{
		get
		{
			if (!_instance)
			{
				_instance = FindObjectOfType<Board>();
			}

			return _instance;
		}
	}

	/// <summary>
	/// Turn banner, found in Awake under the GUI root; _nextPlayer shows it at the start of a human
	/// player's turn.
	/// </summary>
	[System.NonSerialized]
	public GameObject goTurnWindow;

	/// <summary>
	/// Colour picker buttons. OnEnable subscribes _selectColor to each onClick and OnDisable
	/// unsubscribes it, and _selectColor marks as selected only the pickers whose color matches.
	/// </summary>
	[SerializeField]
	private GemSelect[] _colorSelects = new GemSelect[0];

	/// <summary>
	/// Board width and height in tiles. OnEnable sizes tiles and _tileViews from them and centres
	/// the white gem at (_w / 2, _h / 2), and isOnBoard checks every neighbour lookup against them.
	/// </summary>
	[SerializeField]
	[Header("Board")]
	private int _w = 9;

	[SerializeField]
	private int _h = 9;

	/// <summary>
	/// Filled each frame with _timer / _maxTime when the timer option is on; OnEnable hides it
	/// otherwise.
	/// </summary>
	public Slider timeBar;
	/// <summary>
	/// Both texts get the current player's name in _nextPlayer: one in the turn banner and one
	/// inside its tip panel.
	/// </summary>
	private List<Text> _textsPlayerTurn = new List<Text>();
	/// <summary>
	/// Current cell of the white gem. swapGems moves it when the white gem is part of a swap, and
	/// the card checks and AI scoring anchor their patterns on it.
	/// </summary>
	public int whiteX = 4;
	public int whiteY = 4;
	private GameObject _goTurnTips;

	/// <summary>
	/// Every RotatingGear in the scene, turned to the same angle as the board whenever the board's
	/// rotation changes.
	/// </summary>
	private RotatingGear[] _rotElements;

	/// <summary>
	/// List of cards that have already been used
	/// </summary>
	private List<Card> _machedCards = new List<Card>();

	/// <summary>
	/// List of EndGame Buttons
	/// </summary>
	List<GameObject> _acceptButtonSlots = new List<GameObject>();
	/// <summary>
	/// Index 0 is taken from the no-button path and index 1 from the yes-button path in Awake.
	/// Update reads index 0 to decide whether Escape reverts a pending move.
	/// </summary>
	List<TableButton> _acceptButtons = new List<TableButton>();

	// Stores if an AcceptMove must have been made
	/// <summary>
	/// Gets or sets a value indicating whether this instance is acceptable.
	/// Stores if an AcceptMove must have been made
	/// </summary>
	/// <value><c>true</c> if this instance is acceptable; otherwise, <c>false</c>.</value>
	public bool isAcceptable
	{
		// Stored between sessions under the key "accept". A stored 1 makes a human player confirm
		// each move with the buttons; otherwise the move is accepted automatically after a delay.
		get { return PlayerPrefs.GetInt("accept") == 1; }
		set
		{
			PlayerPrefs.SetInt("accept", value ? 1 : 0);
			// The slots stay visible while a move is pending even when confirmation is off. The
			// buttons are enabled only for a human player with a pending move.
			for (int i = 0; i < _acceptButtonSlots.Count; ++i)
			{
				_acceptButtonSlots[i].SetActive(value || gemsSwapped || gemPlaced);
			}

			for (int i = 0; i < _acceptButtons.Count; ++i)
			{
				_acceptButtons[i].disabled = !(gemsSwapped || gemPlaced) || currentPlayer.isAI;
			}
		}
	}

	/// <summary>
	/// Get last placed place for eliminate pattern
	/// </summary>
	private int _lastPlace;

	/// <summary>
	/// Get next place for eliminate pattern
	/// </summary>
	private int _firstPlace;

	/// <summary>
	/// Localised tip text under the BoardTip object. Callers put a key on its Text component and
	/// then call updateTranslation to refresh the display.
	/// </summary>
	private I18NText _textTip;

	/// <summary>
	/// Amount of gems for rule
	/// </summary>
	public Dictionary<GemColor, int> gemCount = new Dictionary<GemColor, int>(5);

	/// <summary>
	/// The Timer Variable
	/// </summary>
	private float _timer;

	/// <summary>
	/// Settings and help buttons. They stop responding while a card win animation plays, and EndWin
	/// restores them.
	/// </summary>
	private BarButton _buttonSettings;
	private BarButton _buttonHelp;

	/// <summary>
	/// The Objects to Deactivate while the dynamic Board is Showing
	/// </summary>
	[SerializeField]
	private GameObject[] _ribbonMode;

	/// <summary>
	/// Switched on and off together with the board's children by setViewActive.
	/// </summary>
	[SerializeField]
	private GameObject[] _toActivate;

	/// <summary>
	/// Apply and revert call _acceptMove() and _revert, and the left and right buttons turn the
	/// board a quarter turn. All four listeners are added in OnEnable and removed in OnDisable.
	/// </summary>
	[SerializeField]
	private Button _buttonApply;
	[SerializeField]
	private Button _buttonRevert;
	[SerializeField]
	private Button _buttonLeft;
	[SerializeField]
	private Button _buttonRight;

	/// <summary>
	/// The Focus Button for showing current cards
	/// </summary>
	public TableButton buttonFocus;

	/// <summary>
	/// Coroutine that accepts move
	/// </summary>
	private Coroutine _acceptMoveCoroutine;

	/// <summary>
	/// Animation
	/// </summary>
	[SerializeField]
	[Header("Animation")]
	private GameObject _winScreen;
	/// <summary>
	/// _winScreen is shown for a card that counts as a win in the current mode and
	/// _winEliminationScreen otherwise. While either screen is open, Escape does nothing.
	/// </summary>
	[SerializeField]
	private GameObject _winEliminationScreen;

	/// <summary>
	/// Animation time width of rotation
	/// </summary>
	[SerializeField]
	private float _rotTime;

	/// <summary>
	/// Animation width of rotation
	/// </summary>
	[SerializeField]
	private float _scale;

	/// <summary>
	/// MatchAnimation time
	/// </summary>
	[SerializeField]
	private float _matchAnimTime;

	/// <summary>
	/// Tile offset width of matrix
	/// </summary>
	[SerializeField]
	private Vector2 _tileOffset;

	/// <summary>
	/// OnEnable creates one instance per cell and parents it to the board; OnDisable destroys them.
	/// </summary>
	[SerializeField]
	private GameObject _tilePrefab;

	/// <summary>
	/// Gets or sets a value indicating whether this <see cref="Board"/> card cross.
	/// </summary>
	/// <value><c>true</c> if card cross; otherwise, <c>false</c>.</value>
	public bool cardCross
	{
		get { return _winCard.cross.activeSelf; }
		set
		{
			// The setter does nothing when no win card has been focused or the card has no cross
			// object.
			if (_winCard && _winCard.cross)
			{
				_winCard.cross.SetActive(value);
			}
		}
	}

	/// <summary>
	/// The CarouselScript
	/// </summary>
	[SerializeField]
	private Carousel _carousel;

	/// <summary>
	/// The Matrix
	/// </summary>
	public GemColor[,] tiles;

	/// <summary>
	/// Height of win gem
	/// </summary>
	public float winGemHeight;

	/// <summary>
	/// Height of card
	/// </summary>
	public float winCardHeight;

	/// <summary>
	/// Animation time
	/// </summary>
	public float animTime;

	/// <summary>
	/// Opacity of win animation
	/// </summary>
	public float winOpacity;

	/// <summary>
	/// Gets the current player.
	/// </summary>
	/// <returns>The current player.</returns>
	public Player currentPlayer
	{
		get { return _currentPlayer; }
		// Changing players moves the focus flag from the old player to the new one and turns the
		// carousel to a random card of the new player. Assigning null only clears the old player's
		// focus.
		private set
		{
			if (_currentPlayer != null)
			{
				_currentPlayer.focus = false;
			}

			_currentPlayer = value;
			if (_currentPlayer != null)
			{
				_currentPlayer.focus = true;
				_focusOnCurrentPlayerCard();
			}
		}
	}

	[SerializeField]
	private AnimationCurve _rotationCurve;

	[SerializeField]
	private Material _boardHighlight;
	/// <summary>
	/// An 8 by 8 point-filtered texture given to the highlight material as _MaskTex. The highlight
	/// helpers write one pixel per tile at (x, y), white for highlighted and black otherwise, and
	/// call Apply to upload the change.
	/// </summary>
	private Texture2D _highlightMask;

	/// <summary>
	/// View for each cell, indexed like tiles. After OnDisable destroys the view objects, Unity's
	/// null comparison reports these entries as null, and the _tileViews[0, 0] == null guards
	/// detect this.
	/// </summary>
	private BaseTileView[,] _tileViews;

	/// <summary>
	/// True from beginRotation until endRotation, while the pointer drags the board around.
	/// </summary>
	private bool _gearRotating;

	/// <summary>
	/// Stores the old angle.
	/// </summary>
	private float _oldAngle;

	/// <summary>
	/// The gear angle
	/// </summary>
	private float _gearAngle;

	/// <summary>
	/// The angle
	/// </summary>
	private float _angle;

	/// <summary>
	/// Shared by two animations. For the rotation in Update it runs from 0 to 1, scaled by
	/// _rotTime; for the card win sequence it counts seconds since the sequence began. Setting it
	/// to 0 starts whichever animation applies.
	/// </summary>
	private float _animProgress;

	/// <summary>
	/// Gets a value indicating whether this <see cref="Board"/> gem placed.
	/// </summary>
	/// <value><c>true</c> if gem placed; otherwise, <c>false</c>.</value>
	public bool gemPlaced
	{
		get { return _gemPlaced; }
	}

	/// <summary>
	/// Gets a value indicating whether this <see cref="Board"/> gems swapped.
	/// </summary>
	/// <value><c>true</c> if gems swapped; otherwise, <c>false</c>.</value>
	public bool gemsSwapped
	{
		get { return _gemsSwapped; }
	}

	/// <summary>
	/// At most one kind of move is pending at a time: _selectTile ignores new tiles while either
	/// flag is set, _selectColor reverts a pending swap first, and _acceptMove or _revert clears
	/// the flags.
	/// </summary>
	private bool _gemPlaced;

	private bool _gemsSwapped;

	/// <summary>
	/// Index into GameController.instance.players of the player whose turn it is; _nextPlayer
	/// advances it with wrap-around.
	/// </summary>
	private int _playerIndex;

	private Player _currentPlayer;

	/// <summary>
	/// Colour chosen in the picker, or GemColor.None. A chosen colour is placed as soon as an empty
	/// active tile is selected.
	/// </summary>
	private GemColor _selectedColor;

	/// <summary>
	/// 0 means idle, and 1 to 5 are the steps of the win animation in Update. _selectTile and
	/// _selectColor ignore input while it is not 0. State 5 holds until EndWin sets it back to 0.
	/// </summary>
	private int _animState;

	/// <summary>
	/// Carousel card view focused for the win animation now playing; EndWin lowers it and removes
	/// it from the carousel.
	/// </summary>
	private CardView _winCard;

	/// <summary>
	/// Acceleration magnitude from the previous frame; a rise of more than 0.5 within one frame
	/// counts as a shake.
	/// </summary>
	private float _shakeAngle;

	/// <summary>
	/// At most one shake is accepted per _shakeDelay seconds. Because the cooldown starts at 0.5,
	/// no shake fires in the component's first half second.
	/// </summary>
	private float _shakeDelay = 0.5f;
	private float _shakeCooldown = 0.5f;

	/// <summary>
	/// The rot position
	/// </summary>
	private float _rotPos;

	/// <summary>
	/// The clink angle
	/// </summary>
	private float _clinkAngle;

	/// <summary>
	/// The rotation multiplier around mouse
	/// </summary>
	private float _rotMul = 60f;

	/// <summary>
	/// Time per player move
	/// </summary>
	private float _maxTime = 5f;

	/// <summary>
	/// The is paused
	/// </summary>
	[System.NonSerialized]
	public bool isPaused;

	/// <summary>
	/// The is next player
	/// </summary>
	private bool _isNextPlayer;

	/// <summary>
	/// The holded gem
	/// </summary>
	public HoldedGem holdedGem;

	/// <summary>
	/// The selected1 x.
	/// </summary>
	private int _selected1X = -1;

	/// <summary>
	/// The selected1 y.
	/// </summary>
	private int _selected1Y = -1;

	/// <summary>
	/// The selected2 x.
	/// </summary>
	private int _selected2X = -1;

	/// <summary>
	/// The selected2 y.
	/// </summary>
	private int _selected2Y = -1;

	/// <summary>
	/// Cells of the last accepted swap. While they are set, _selectTile refuses to swap these two
	/// gems again and _highlightWithGems does not highlight the partner. Accepting a placement
	/// resets all four to -1.
	/// </summary>
	private int _swapped1X = -1;
	private int _swapped1Y = -1;
	private int _swapped2X = -1;
	private int _swapped2Y = -1;

	/// <summary>
	/// Awake this instance.
	/// </summary>
	private void Awake()
	{
		// Shows the board objects before anything else runs; after that, OnEnable and OnDisable
		// switch them.
		setViewActive(true);
		// One mask pixel per cell. Point filtering keeps each tile's highlight from blending into
		// its neighbours.
		_highlightMask = new Texture2D(8, 8);
		_highlightMask.filterMode = FilterMode.Point;
		_boardHighlight.SetTexture("_MaskTex", _highlightMask);
		// These lookups follow fixed object names in the scene hierarchy, so renaming or moving
		// any of these objects makes the chain hit a null reference.
		goTurnWindow = GameController.instance.gui.transform.FindChild("TurnWindow").gameObject;
		_goTurnTips = goTurnWindow.transform.FindChild("Tip").gameObject;
		_textsPlayerTurn.Add(goTurnWindow.transform.FindChild("PlayerTurn").FindChild("Text").GetComponent<Text>());
		_textsPlayerTurn.Add(goTurnWindow.transform.FindChild("Tip").FindChild("PlayerTurn").FindChild("Text").GetComponent<Text>());

		// Collected once here, so gears created later are not turned with the board.
		_rotElements = FindObjectsOfType<RotatingGear>();
		_textTip = GameObject.Find("BoardTip").transform.FindChild("Text").GetComponent<I18NText>();
		_buttonSettings = GameObject.Find("Szorti").transform.FindChild("Final_Scene").FindChild("menu_settings_01").FindChild("Button_Options_01").GetComponent<BarButton>();
		_buttonHelp = GameObject.Find("Szorti").transform.FindChild("Final_Scene").FindChild("menu_help_01").FindChild("button_help_01").GetComponent<BarButton>();
		_acceptButtonSlots.Add(GameObject.Find("Szorti").transform.FindChild("Final_Scene").FindChild("button_slot_01").gameObject);
		_acceptButtonSlots.Add(GameObject.Find("Szorti").transform.FindChild("Final_Scene").FindChild("button_slot_02").gameObject);
		_acceptButtons.Add(_acceptButtonSlots[0].transform.FindChild("button_no_01").FindChild("Button_No_01").GetComponent<TableButton>());
		_acceptButtons.Add(_acceptButtonSlots[1].transform.FindChild("button_yes_01").FindChild("Button_Yes_01").GetComponent<TableButton>());
	}

	/// <summary>
	/// Sets the view active.
	/// </summary>
	/// <param name="val">If set to <c>true</c> value.</param>
	public void setViewActive(bool val)
	{
		// Unassigned array entries are skipped so they do not stop the loop.
		for (int i = 0; i < _toActivate.Length; ++i)
		{
			if (_toActivate[i])
			{
				_toActivate[i].SetActive(val);
			}
		}

		// Toggles every direct child, which includes the tile objects that OnEnable parents to the
		// board.
		for (int i = 0; i < transform.childCount; ++i)
		{
			if (transform.GetChild(i))
			{
				transform.GetChild(i).gameObject.SetActive(val);
			}
		}

		// The carousel may be unassigned; when it is present, its cards follow the board's
		// visibility.
		if (_carousel)
		{
			_carousel.setCardsActive(val);
		}
	}

	/// <summary>
	/// Starts the board rotation
	/// </summary>
	public void beginRotation()
	{
		// Pointer angle in radians around a pivot at the horizontal centre and 65% of the screen
		// height; Update measures the drag from this start. A pointer straight right of the pivot
		// gives 0, and one straight above it gives π/2.
		_rotPos = Mathf.Atan2(Input.mousePosition.y - (Screen.height * 0.65f), Input.mousePosition.x - Screen.width / 2);
		// The clink sound is measured from here, so the first clink plays after 30 degrees of
		// dragging.
		_clinkAngle = _angle;
		_gearRotating = true;
	}

	/// <summary>
	/// Ends the board rotation
	/// </summary>
	public void endRotation()
	{
		// Repeated calls are harmless, for example Update ending a drag because a window has
		// opened.
		if (!_gearRotating)
		{
			return;
		}

		_gearRotating = false;
		// The dragged amount is added into _angle, then the target snaps to the nearest quarter
		// turn. For example, _angle 90 with a 50 degree drag gives _angle 140 and target 140 + 90
		// - 50 = 180, while a 30 degree drag gives 120 and target 90.
		_angle += _gearAngle;
		var a = _angle + (Mathf.Round(_gearAngle / 90) * 90) - _gearAngle;
		// The rotate sound plays only when the snap moves the board by more than 10 degrees and no
		// GUI window is open, so a 5 degree drag that snaps back is silent.
		_animRotate(a, (Mathf.DeltaAngle(_angle, a) > 10 || Mathf.DeltaAngle(_angle, a) < -10) && !GameController.instance.gui.anyWindowOpened);
	}

	/// <summary>
	/// Changes colors highlighting
	/// </summary>
	private void _highlightColors(bool val)
	{
		// Does nothing when no picker array is assigned.
		if (_colorSelects == null)
		{
			return;
		}

		for (int i = 0; i < _colorSelects.Length; i++)
		{
			_colorSelects[i].isHighlighted = val;
		}
	}

	/// <summary>
	/// Selects the color of the gem
	/// </summary>
	/// <param name="color">Color.</param>
	private void _selectColor(GemColor color)
	{
		// Colour input is ignored while a win animation runs.
		if (_animState != 0)
		{
			return;
		}

		// If player placed tile before & selects another color 
		if (tiles != null)
		{
			_unhighlight();
		}

		// checks if playe has selected tile without gem (tip)
		if (color == GemColor.None && _selected1X != -1 && tiles[_selected1X, _selected1Y] == GemColor.None)
		{
			_highlightColors(true);
			_textTip.GetComponent<Text>().text = "^tip_color";
			_textTip.updateTranslation(true);
		}
		else
		{
			_highlightColors(false);
		}

		_selectedColor = color;

		// Choosing a colour while a swap is pending first undoes the swap through _revert, which
		// can call this method again with None.
		if (_gemsSwapped)
		{
			_revert();
		}

		if (_gemPlaced && color == _selectedColor)
		{
			return;
		}

		// When no tile is selected, or the selected tile holds a gem, the colour only changes the
		// prompts. A real colour highlights the empty active tiles it could go on; None highlights
		// every active tile and the picker.
		if (_selected1X == -1 || tiles[_selected1X, _selected1Y] != GemColor.None)
		{
			// if selecting tile - select all neightbors for swap
			if (tiles != null)
			{
				if (color != GemColor.None)
				{
					_textTip.GetComponent<Text>().text = "^tip_select_field";
					_textTip.updateTranslation(true);
					_highlightWithoutGems();
				}
				else
				{
					_textTip.GetComponent<Text>().text = "^tip_field_or_color";
					_highlightActive();
					_highlightColors(true);
					_textTip.updateTranslation(true);
				}
			}
		}

		// Only pickers whose colour equals color show as selected; all the others are cleared.
		for (int i = 0; i < _colorSelects.Length; ++i)
		{
			_colorSelects[i].isSelected = _colorSelects[i].color == color;
		}

		// if players has already placed gem
		if (_gemPlaced)
		{
			setGem(_selected1X, _selected1Y, color);
			return;
		}

		// A selected empty tile takes the colour at once. None sets it back to empty and does not
		// count as a move.
		if (_selected1X != -1)
		{
			if (tiles[_selected1X, _selected1Y] == GemColor.None)
			{
				setGem(_selected1X, _selected1Y, color);
				if (color != GemColor.None)
				{
					_gemPlaced = true;
					SoundManager.Play("addStone");

					// With confirmation on and a human player, the move waits for the accept
					// buttons; otherwise it is committed automatically 1.25 seconds later.
					if (isAcceptable && !currentPlayer.isAI)
					{
						_textTip.GetComponent<Text>().text = "^text_accept_move";
						_textTip.updateTranslation(true);
						for (int i = 0; i < _acceptButtons.Count; ++i)
						{
							_acceptButtons[i].disabled = false;
						}
					}
					else
					{
						_acceptMoveCoroutine = StartCoroutine(_acceptMove(1.25f));
						_textTip.GetComponent<Text>().text = string.Empty;
					}
				}
			}
			else if (color != GemColor.None)
			{
				// A colour chosen while a gem tile is selected turns that tile's Selected look
				// back to Active.
				_tileViews[_selected1X, _selected1Y].state = TileState.Active;
			}
		}
	}

	/// <summary>
	/// Turns a drag on a selected gem tile into selecting the neighbour in that direction, which
	/// then runs the swap logic in _selectTile. It does nothing while a window is open, while an
	/// automatic acceptance is waiting, or when no gem tile is selected.
	/// </summary>
	private void _selectDragTile(DragDirection dir)
	{
		if (GameController.instance.gui.anyWindowOpened || instance.isPaused)
		{
			return;
		}

		if (_selected1X == -1 || tiles[_selected1X, _selected1Y] == GemColor.None)
		{
			return;
		}

		// First converts the screen direction into a board direction using the board's
		// quarter-turn angle; at 90 degrees, for example, a Down drag is treated as Right. Only
		// exact values of 90, 180 and 270 remap; at 0 or any other angle the direction stays as
		// dragged.
		switch (dir)
		{
			case DragDirection.Down:
			{
				if (_angle == 90)
				{
					dir = DragDirection.Right;
				}
				else if (_angle == 180)
				{
					dir = DragDirection.Up;
				}
				else if (_angle == 270)
				{
					dir = DragDirection.Left;
				}
				break;
			}

			case DragDirection.Left:
			{
				if (_angle == 90)
				{
					dir = DragDirection.Down;
				}
				else if (_angle == 180)
				{
					dir = DragDirection.Right;
				}
				else if (_angle == 270)
				{
					dir = DragDirection.Up;
				}
				break;
			}

			case DragDirection.Up:
			{
				if (_angle == 90)
				{
					dir = DragDirection.Left;
				}
				else if (_angle == 180)
				{
					dir = DragDirection.Down;
				}
				else if (_angle == 270)
				{
					dir = DragDirection.Right;
				}
				break;
			}

			case DragDirection.Right:
			{
				if (_angle == 90)
				{
					dir = DragDirection.Up;
				}
				else if (_angle == 180)
				{
					dir = DragDirection.Left;
				}
				else if (_angle == 270)
				{
					dir = DragDirection.Down;
				}
				break;
			}
		}

		// Up steps to y + 1, Down to y - 1, Right to x - 1 and Left to x + 1. A neighbour that is
		// off the board or holds no gem is ignored.
		switch (dir)
		{
			case DragDirection.Up:
			{
				if (isOnBoard(_selected1X, _selected1Y + 1) && tiles[_selected1X, _selected1Y + 1] != GemColor.None)
				{
					_selectTile(_selected1X, _selected1Y + 1);
				}
				break;
			}

			case DragDirection.Right:
			{
				if (isOnBoard(_selected1X - 1, _selected1Y) && tiles[_selected1X - 1, _selected1Y] != GemColor.None)
				{
					_selectTile(_selected1X - 1, _selected1Y);
				}
				break;
			}

			case DragDirection.Down:
			{
				if (isOnBoard(_selected1X, _selected1Y - 1) && tiles[_selected1X, _selected1Y - 1] != GemColor.None)
				{
					_selectTile(_selected1X, _selected1Y - 1);
				}
				break;
			}

			case DragDirection.Left:
			{
				if (isOnBoard(_selected1X + 1, _selected1Y) && tiles[_selected1X + 1, _selected1Y] != GemColor.None)
				{
					_selectTile(_selected1X + 1, _selected1Y);
				}
				break;
			}
		}
	}

	/// <summary>
	/// Highlight the gems on the board
	/// </summary>
	/// <param name="x">The x coordinate.</param>
	/// <param name="y">The y coordinate.</param>
	private void _highlightWithGems(int x, int y)
	{
		// Returns while the tile views are missing or were destroyed at the end of a session.
		if (_tileViews[0, 0] == null)
		{
			return;
		}

		// When the selected tile was part of the last swap, neighbours that are also marked
		// lastSwapped are skipped, so the pair that was just swapped is not offered again.
		if (_tileViews[x, y].lastSwapped)
		{
			if (isOnBoard(x - 1, y) && tiles[x - 1, y] != GemColor.None && !_tileViews[x - 1, y].lastSwapped)
			{
				_highlightMask.SetPixel(x - 1, y, !_tileViews[x - 1, y].lastSwapped ? new Color(255, 255, 255) : new Color(0, 0, 0));
				_tileViews[x - 1, y].isHighlighted = !_tileViews[x - 1, y].lastSwapped;
			}

			if (isOnBoard(x + 1, y) && tiles[x + 1, y] != GemColor.None && !_tileViews[x + 1, y].lastSwapped)
			{
				_highlightMask.SetPixel(x + 1, y, !_tileViews[x + 1, y].lastSwapped ? new Color(255, 255, 255) : new Color(0, 0, 0));
				_tileViews[x + 1, y].isHighlighted = !_tileViews[x + 1, y].lastSwapped;
			}

			if (isOnBoard(x, y - 1) && tiles[x, y - 1] != GemColor.None && !_tileViews[x, y - 1].lastSwapped)
			{
				_highlightMask.SetPixel(x, y - 1, !_tileViews[x, y - 1].lastSwapped ? new Color(255, 255, 255) : new Color(0, 0, 0));
				_tileViews[x, y - 1].isHighlighted = !_tileViews[x, y - 1].lastSwapped;
			}

			if (isOnBoard(x, y + 1) && tiles[x, y + 1] != GemColor.None && !_tileViews[x, y + 1].lastSwapped)
			{
				_highlightMask.SetPixel(x, y + 1, !_tileViews[x, y + 1].lastSwapped ? new Color(255, 255, 255) : new Color(0, 0, 0));
				_tileViews[x, y + 1].isHighlighted = !_tileViews[x, y + 1].lastSwapped;
			}
		}
		else
		{
			// Otherwise every orthogonal neighbour holding a gem, including the white one, is
			// highlighted as a swap partner.
			if (isOnBoard(x - 1, y) && tiles[x - 1, y] != GemColor.None)
			{
				_highlightMask.SetPixel(x - 1, y, new Color(255, 255, 255));
				_tileViews[x - 1, y].isHighlighted = true;
			}

			if (isOnBoard(x + 1, y) && tiles[x + 1, y] != GemColor.None)
			{
				_highlightMask.SetPixel(x + 1, y, new Color(255, 255, 255));
				_tileViews[x + 1, y].isHighlighted = true;
			}

			if (isOnBoard(x, y - 1) && tiles[x, y - 1] != GemColor.None)
			{
				_highlightMask.SetPixel(x, y - 1, new Color(255, 255, 255));
				_tileViews[x, y - 1].isHighlighted = true;
			}

			if (isOnBoard(x, y + 1) && tiles[x, y + 1] != GemColor.None)
			{
				_highlightMask.SetPixel(x, y + 1, new Color(255, 255, 255));
				_tileViews[x, y + 1].isHighlighted = true;
			}
		}

		// Uploads the changed pixels; without Apply the material would keep showing the old mask.
		_highlightMask.Apply();
	}

	/// <summary>
	/// Highlights every Active tile, whether or not it holds a gem, and blacks out the rest of the
	/// mask. It never sets isHighlighted to false; in this class only _unhighlight does that.
	/// </summary>
	private void _highlightActive()
	{
		if (_tileViews[0, 0] == null)
		{
			return;
		}

		for (int x = 0; x < tiles.GetLength(0); x++)
		{
			for (int y = 0; y < tiles.GetLength(1); y++)
			{
				if (_tileViews[x, y].state == TileState.Active)
				{
					_tileViews[x, y].isHighlighted = true;
					_highlightMask.SetPixel(x, y, new Color(255, 255, 255));
				}
				else
				{
					_highlightMask.SetPixel(x, y, new Color(0, 0, 0));
				}
			}
		}

		_highlightMask.Apply();
	}

	/// <summary>
	/// Highlights the empty Active tiles, which are the cells a chosen colour can go on.
	/// </summary>
	private void _highlightWithoutGems()
	{
		if (_tileViews[0, 0] == null)
		{
			return;
		}

		for (int x = 0; x < _tileViews.GetLength(0); x++)
		{
			for (int y = 0; y < _tileViews.GetLength(1); y++)
			{
				if (tiles[x, y] == GemColor.None && _tileViews[x, y].state == TileState.Active)
				{
					_tileViews[x, y].isHighlighted = true;
					_highlightMask.SetPixel(x, y, new Color(255, 255, 255));
				}
				else
				{
					_highlightMask.SetPixel(x, y, new Color(0, 0, 0));
				}
			}
		}

		_highlightMask.Apply();
	}

	/// <summary>
	/// Clears both the per-view flag and every pixel of the mask.
	/// </summary>
	private void _unhighlight()
	{
		if (_tileViews[0, 0] == null)
		{
			return;
		}

		for (int x = 0; x < _tileViews.GetLength(0); x++)
		{
			for (int y = 0; y < _tileViews.GetLength(1); y++)
			{
				_tileViews[x, y].isHighlighted = false;
				_highlightMask.SetPixel(x, y, new Color(0, 0, 0));
			}
		}

		_highlightMask.Apply();
	}

	/// <summary>
	/// Deselects the selected tile
	/// </summary>
	public void deselectTile()
	{
		// Works only when no move is pending, so a placed or swapped gem keeps its selection until
		// the move is accepted or reverted. Setting _selected1X to -1 marks that nothing is
		// selected; _selected1Y keeps its old value.
		if (_selected1X != -1 && !_gemPlaced && !_gemsSwapped)
		{
			_tileViews[_selected1X, _selected1Y].state = TileState.Active;
			_selected1X = -1;
		}
	}

	/// <summary>
	/// Selects the tile and handles animations and swaps
	/// </summary>
	/// <param name="x">The x coordinate.</param>
	/// <param name="y">The y coordinate.</param>
	private void _selectTile(int x, int y)
	{
		// Ignored during the win animation and for coordinates outside the board.
		if (_animState != 0 || !isOnBoard(x, y))
		{
			return;
		}

		if (tiles != null)
		{
			_unhighlight();
		}

		// If gem has been already placed, disable swapping
		if (_gemPlaced || _gemsSwapped)
		{
			if ((x == _selected1X && y == _selected1Y) || (x == _selected2X && y == _selected2Y))
			{
				return;
			}
		}

		// While a placement or swap is pending, every tile click is ignored until the move is
		// accepted or reverted.
		if (_gemPlaced || _gemsSwapped)
		{
			return;
		}

		// Clicking the selected tile again deselects it and brings back the first prompt.
		if (_selected1X == x && _selected1Y == y)
		{
			deselectTile();
			SoundManager.Play("markField");
			_textTip.GetComponent<Text>().text = "^tip_field_or_color";
			_highlightActive();
			_highlightColors(true);
			_textTip.updateTranslation(true);
		}
		else if (_tileViews[x, y].state == TileState.Inactive)
		{
			// An inactive tile cannot be played, so both the colour choice and any selection are
			// dropped.
			_selectColor(GemColor.None);
			if (_selected1X != -1)
			{
				SoundManager.Play("markField");
				_tileViews[_selected1X, _selected1Y].state = TileState.Active;
				_selected1X = -1;
			}

			_textTip.GetComponent<Text>().text = "^tip_field_or_color";
			_highlightActive();
			_highlightColors(true);
			_textTip.updateTranslation(true);
		}
		else
		{
			// An empty active tile becomes the selection, and if a colour is already chosen the
			// gem goes down at once.
			if (tiles[x, y] == GemColor.None)
			{
				if (_selectedColor == GemColor.None)
				{
					_highlightColors(true);
					_textTip.GetComponent<Text>().text = "^tip_color";
					_textTip.updateTranslation(true);
				}
				else
				{
					_highlightColors(false);
				}

				SoundManager.Play("markField");

				// Only one tile keeps the Selected look; the previously selected tile goes back to
				// Active.
				if (_selected1X != -1)
				{
					_tileViews[_selected1X, _selected1Y].state = TileState.Active;
				}

				_selected1X = x;
				_selected1Y = y;
				_tileViews[_selected1X, _selected1Y].state = TileState.Selected;

				if (_selectedColor != GemColor.None)
				{
					setGem(_selected1X, _selected1Y, _selectedColor);

					if (isAcceptable && !currentPlayer.isAI)
					{
						for (int i = 0; i < _acceptButtons.Count; ++i)
						{
							_acceptButtons[i].disabled = false;
						}
					}

					_textTip.GetComponent<Text>().text = string.Empty;
					_gemPlaced = true;
					SoundManager.Play("addStone");

					if (isAcceptable && !currentPlayer.isAI)
					{
						_textTip.GetComponent<Text>().text = "^text_accept_move";
						_textTip.updateTranslation(true);
						for (int i = 0; i < _acceptButtons.Count; ++i)
						{
							_acceptButtons[i].disabled = false;
						}
					}
					else
					{
						_acceptMoveCoroutine = StartCoroutine(_acceptMove(1.25f));
						_textTip.GetComponent<Text>().text = string.Empty;
					}
				}
			}
			else
			{
				// Clicking a gem tile drops any chosen colour, so a colour cannot be placed on an
				// occupied tile.
				_selectColor(GemColor.None);
				_highlightColors(false);
				if (tiles[x, y] != GemColor.None)
				{
					//Swap
					//Chech if tile is near
					if (_selected1X != -1 && tiles[_selected1X, _selected1Y] != GemColor.None && _isNeightbor(x, y, _selected1X, _selected1Y) && !(((_selected1X == _swapped1X && _selected1Y == _swapped1Y) || (_selected1X == _swapped2X && _selected1Y == _swapped2Y)) && (x == _swapped1X && y == _swapped1Y || x == _swapped2X && y == _swapped2Y)))
					{
						_selected2X = x;
						_selected2Y = y;
						swapGems(_selected1X, _selected1Y, _selected2X, _selected2Y);

						if (isAcceptable && !currentPlayer.isAI)
						{
							for (int i = 0; i < _acceptButtons.Count; ++i)
							{
								_acceptButtons[i].disabled = false;
							}
						}

						_textTip.GetComponent<Text>().text = string.Empty;
						_gemsSwapped = true;
						SoundManager.Play("swapStone");

						_unhighlight();
						// Both tiles of the pending swap show as Selected until the move is
						// accepted or reverted.
						_tileViews[x, y].state = TileState.Selected;
						_tileViews[_selected1X, _selected1Y].state = TileState.Selected;

						if (isAcceptable && !currentPlayer.isAI)
						{
							_textTip.GetComponent<Text>().text = "^text_accept_move";
							_textTip.updateTranslation(true);
							if (isAcceptable && !currentPlayer.isAI)
							{
								for (int i = 0; i < _acceptButtons.Count; ++i)
								{
									_acceptButtons[i].disabled = false;
								}
							}
						}
						else
						{
							_acceptMoveCoroutine = StartCoroutine(_acceptMove(1.25f));
							_textTip.GetComponent<Text>().text = string.Empty;
						}
					}
					else
					{
						// illegal move
						if ((_selected1X == _swapped1X && _selected1Y == _swapped1Y || _selected1X == _swapped2X && _selected1Y == _swapped2Y) &&
							(x == _swapped1X && y == _swapped1Y || x == _swapped2X && y == _swapped2Y))
						{
							// The refused swap-back gets its own sound; any other gem tile plays
							// the normal mark sound.
							SoundManager.Play("illegalField");
						}
						else if (tiles[x, y] != GemColor.None)
						{
							SoundManager.Play("markStone");
						}

						// Otherwise the clicked gem tile becomes the new first selection, and its
						// possible swap partners are highlighted.
						if (_selected1X != -1)
						{
							_tileViews[_selected1X, _selected1Y].state = TileState.Active;
						}

						_selected1X = x;
						_selected1Y = y;
						_tileViews[x, y].state = TileState.Selected;
						_textTip.GetComponent<Text>().text = "^tip_neightbor";
						_unhighlight();
						_highlightWithGems(_selected1X, _selected1Y);
						_textTip.updateTranslation(true);
					}
				}
			}
		}
	}

	private bool _isNeightbor(int x1, int y1, int x2, int y2)
	{
		// True only at a Manhattan distance of exactly 1. (3,4) and (4,4) give 1 + 0 = 1, which is
		// true; the diagonal (3,4) and (4,5) gives 2 and the same cell gives 0, both false.
		return ((x1 > x2 ? x1 - x2 : x2 - x1) + (y1 > y2 ? y1 - y2 : y2 - y1)) == 1;
	}

	/// <summary>
	/// Accepts the move.
	/// </summary>
	private IEnumerator _acceptMove(float time)
	{
		// During the wait the accept slots follow the stored preference, and isPaused blocks drag
		// input until the delay ends.
		for (int i = 0; i < _acceptButtonSlots.Count; ++i)
		{
			_acceptButtonSlots[i].SetActive(isAcceptable);
		}

		isPaused = true;

		// time is 1.25 s for automatic acceptance and 0 for the apply button and for _nextPlayer;
		// _nextPlayer can stop a running wait through _acceptMoveCoroutine.
		yield return new WaitForSeconds(time);

		isPaused = false;

		// The previous swap's marks are cleared before the current move is recorded, so at most
		// one pair is marked lastSwapped.
		if (_swapped1X != -1)
		{
			_tileViews[_swapped1X, _swapped1Y].lastSwapped = false;
		}

		if (_swapped2X != -1)
		{
			_tileViews[_swapped2X, _swapped2Y].lastSwapped = false;
		}

		for (int i = 0; i < _acceptButtons.Count; ++i)
		{
			_acceptButtons[i].disabled = true;
		}

		// A swap is recorded as the new pair that may not be swapped back. The second tile is
		// released here, and the first stays selected for activateNeightbors below.
		if (_gemsSwapped)
		{
			_swapped1X = _selected1X;
			_swapped2X = _selected2X;
			_swapped1Y = _selected1Y;
			_swapped2Y = _selected2Y;
			_tileViews[_swapped1X, _swapped1Y].lastSwapped = true;
			_tileViews[_swapped2X, _swapped2Y].lastSwapped = true;

			_tileViews[_selected2X, _selected2Y].state = TileState.Active;
			deselectTile();
			_selected2X = -1;
			_gemsSwapped = false;
		}
		else
		{
			// A placement moves one tile from the empty count to its colour's count: placing red
			// on a fresh 9 by 9 board turns None 80 into 79 and Red 0 into 1. Swaps change no
			// counts.
			gemCount[GemColor.None]--;
			gemCount[tiles[_selected1X, _selected1Y]]++;
			_swapped1X = -1;
			_swapped2X = -1;
			_swapped1Y = -1;
			_swapped2Y = -1;
		}

		// Opens the four neighbours of the first selected tile for play. This runs before the
		// selection and the move flags are cleared, because it reads _selected1X and _selected1Y.
		activateNeightbors(_selected1X, _selected1Y);
		deselectTile();
		_gemPlaced = false;
		// Resets the colour picker and the prompts for the next turn.
		_selectColor(GemColor.None);

		// In elimination mode, the unmatched cards of every player are checked against the board,
		// not only the current player's cards.
		if (GameController.instance.isElimination)
		{
			int rankCount = 0;
			bool cardDisabled = false;
			for (int i = 0; i < GameController.instance.players.Length; ++i)
			{
				int matchedCards = 0;
				for (int j = 0; j < GameController.instance.players[i].cards.Length; ++j)
				{
					var c = GameController.instance.players[i].cards[j];
					// Each newly matched card is queued for the win animation, and resetting
					// _animProgress to 0 makes Update start it.
					if (!c.isMatched && c.checkCard(ref tiles, whiteX, whiteY))
					{
						matchedCards++;
						_machedCards.Add(c);
						_animProgress = 0;
						cardDisabled = true;
					}
				}

				// A player whose activeCardsCount is not greater than the number of cards matched
				// in this pass is ranked from the bottom.
				if (GameController.instance.players[i].active &&
					GameController.instance.players[i].activeCardsCount <= matchedCards)
				{
// Player Has ended game
					GameController.instance.rankedPlayers.Add(GameController.instance.players[i]);
					rankCount++;
				}
			}

			// Bottom ranks count down from _lastPlace, and players who finish together share the
			// best of the places they take. With 4 players and _lastPlace 4, one player gets 4 and
			// _lastPlace becomes 3; two at once both get 3 and _lastPlace becomes 2.
			for (int i = 0; i < rankCount; ++i)
			{
				GameController.instance.playerRanks.Add(_lastPlace - rankCount + 1);
			}

			_lastPlace -= rankCount;

			// Only when no card matched are blocked cards that are not yet queued queued as well,
			// and players reporting blocked are ranked from the top.
			if (!cardDisabled)
			{
				rankCount = 0;
				cardDisabled = false;
				for (int i = 0; i < GameController.instance.players.Length; ++i)
				{
					int matchedCards = 0;
					for (int j = 0; j < GameController.instance.players[i].cards.Length; ++j)
					{
						var c = GameController.instance.players[i].cards[j];
						if (!c.isMatched && !_machedCards.Contains(c) && c.blocked)
						{
							matchedCards++;
							_machedCards.Add(c);
							_animProgress = 0;
							cardDisabled = true;
						}
					}

					if (GameController.instance.players[i].active &&
						GameController.instance.players[i].blocked)
					{
// Player Has ended game
						GameController.instance.rankedPlayers.Add(GameController.instance.players[i]);
						rankCount++;
					}
				}

				// Top ranks count up from _firstPlace. With _firstPlace 0, one blocked player gets
				// rank 1 and _firstPlace becomes 1; two at once both get 1 and _firstPlace becomes
				// 2.
				for (int i = 0; i < rankCount; ++i)
				{
					GameController.instance.playerRanks.Add(_firstPlace + 1);
				}

				_firstPlace += rankCount;

				// With nothing queued the turn passes here directly; otherwise EndWin passes it
				// after the animations.
				if (!cardDisabled)
				{
					_nextPlayer();
				}
			}
		}
		else
		{
			// In normal mode only the current player's cards are checked for a match.
			int machedCards = 0;
			for (int i = 0; i < currentPlayer.cards.Length; ++i)
			{
				if (!currentPlayer.cards[i].isMatched && currentPlayer.cards[i].checkCard(ref tiles, whiteX, whiteY))
				{
					machedCards++;
					_machedCards.Add(currentPlayer.cards[i]);
					_animProgress = 0;
				}
			}

			// When none match, every player's blocked cards are queued, and players whose
			// activeCardsCount is not greater than their newly blocked cards are ranked from the
			// bottom in the same way as above.
			if (machedCards == 0)
			{
				int rankCount = 0;
				bool cardDisabled = false;
				for (int i = 0; i < GameController.instance.players.Length; ++i)
				{
					int matchedCards = 0;
					for (int j = 0; j < GameController.instance.players[i].cards.Length; ++j)
					{
						var c = GameController.instance.players[i].cards[j];
						if (!c.isMatched && !_machedCards.Contains(c) && c.blocked)
						{
							matchedCards++;
							_machedCards.Add(c);
							_animProgress = 0;
							cardDisabled = true;
						}
					}

					if (GameController.instance.players[i].active &&
						GameController.instance.players[i].activeCardsCount <= matchedCards)
					{
// Player Has ended game
						GameController.instance.rankedPlayers.Add(GameController.instance.players[i]);
						rankCount++;
					}
				}

				for (int i = 0; i < rankCount; ++i)
				{
					GameController.instance.playerRanks.Add(_lastPlace - rankCount + 1);
				}

				_lastPlace -= rankCount;

				if (!cardDisabled)
				{
					_nextPlayer();
				}
			}
		}
	}

	/// <summary>
	/// Check if is elimination
	/// </summary>
	private void _checkElimination()
	{
		// Counts the players still active and remembers the last one found; with fewer than two
		// left, the game ends.
		GameController.instance.gui.buttonContinue.gameObject.SetActive(false);
		Player lastActive = null;
		var c = GameController.instance.players.Length;
		for (int i = 0; i < GameController.instance.players.Length; ++i)
		{
			if (!GameController.instance.players[i].active)
			{
				c--;
			}
			else
			{
				lastActive = GameController.instance.players[i];
			}
		}

		if (c < 2)
		{
			SoundManager.Play("endGame");
			// The one player left takes the next top rank; if none are left, nobody is added.
			if (c == 1 && lastActive != null)
			{
				GameController.instance.rankedPlayers.Add(lastActive);
				GameController.instance.playerRanks.Add(_firstPlace + 1);
			}

			// Disabling the board runs OnDisable, which destroys the tiles and removes the
			// listeners, before the ranking window opens and an interstitial ad is requested.
			gameObject.SetActive(false);
			GameController.instance.gui.openRanking();
			AdController.instance.requestAndShowInterstitial();
		}
	}

	private void _checkNormal()
	{
		// A current player who is no longer active and not blocked is ranked next from the top;
		// for example, first place when _firstPlace was 0.
		if (!currentPlayer.active && !currentPlayer.blocked)
		{
			GameController.instance.rankedPlayers.Add(currentPlayer);
			GameController.instance.playerRanks.Add(++_firstPlace);
		}

		Player lastActive = currentPlayer;
		int c = 0;
		for (int i = 0; i < GameController.instance.players.Length; ++i)
		{
			if (GameController.instance.players[i].active)
			{
				lastActive = GameController.instance.players[i];
				c++;
			}
		}

		// Continue is offered only while more than one player is still active.
		GameController.instance.gui.buttonContinue.gameObject.SetActive(c > 1);

		if (c < 2)
		{
			SoundManager.Play("endGame");
			if (c == 1)
			{
				GameController.instance.rankedPlayers.Add(lastActive);
				GameController.instance.playerRanks.Add(++_firstPlace);
			}

			gameObject.SetActive(false);
			GameController.instance.gui.openRanking();
			AdController.instance.requestAndShowInterstitial();
		}
		else
		{
			// While the game goes on, the ranking window still opens, but the board stays active.
			GameController.instance.gui.openRanking();
		}
	}

	/// <summary>
	/// Revert changes
	/// </summary>
	private void _revert()
	{
		// Disables the confirm buttons and sets the slot visibility to the stored preference
		// before undoing the move.
		for (int i = 0; i < _acceptButtons.Count; ++i)
		{
			_acceptButtons[i].disabled = true;
		}

		for (int i = 0; i < _acceptButtonSlots.Count; ++i)
		{
			_acceptButtonSlots[i].SetActive(isAcceptable);
		}

		// Swapping the same pair again puts both gems back, and swapGems also moves the white
		// gem's position back if it was involved. _gemsSwapped is cleared before deselectTile so
		// that call can release the first tile.
		if (_gemsSwapped)
		{
			SoundManager.Play("swapStone");
			_tileViews[_selected2X, _selected2Y].state = TileState.Active;
			swapGems(_selected1X, _selected1Y, _selected2X, _selected2Y);
			_gemsSwapped = false;
			deselectTile();
			_selected2X = -1;
		}

		// Undoing a placement only empties the tile again; gemCount was never changed, because it
		// is updated only when a move is accepted.
		if (_gemPlaced)
		{
			setGem(_selected1X, _selected1Y, GemColor.None);
			_gemPlaced = false;
			deselectTile();
		}

		if (_selectedColor != GemColor.None)
		{
			_selectColor(GemColor.None);
		}

		_textTip.GetComponent<Text>().text = "^tip_field_or_color";
		_highlightActive();
		_highlightColors(true);
		_textTip.updateTranslation(true);
	}

	/// <summary>
	/// Rotates board
	/// </summary>
	/// <param name="angle">The angle.</param>
	/// <param name="playSound">If set to <c>true</c> play sound.</param>
	private void _animRotate(float angle, bool playSound)
	{
		// Any running rotation is snapped to its target before the next one starts, so _oldAngle
		// holds the snapped value.
		if (playSound)
		{
			SoundManager.Play("rotateBoard");
		}

		_endAnim();

		// The ribbon objects stay hidden while the board turns; _endAnim shows them again.
		for (int i = 0; i < _ribbonMode.Length; ++i)
		{
			_ribbonMode[i].SetActive(false);
		}

		_oldAngle = _angle;
		_angle = angle;
		// When no card win is queued, Update animates from _oldAngle to the new angle while
		// _animProgress climbs from 0 to 1.
		_animProgress = 0;
	}

	private void _animRotate(float angle)
	{
		_animRotate(angle, true);
	}

	/// <summary>
	/// From 0 the angle is first set to 360, so the target becomes 270 and the board turns from 360
	/// to 270.
	/// </summary>
	public void rotateLeft()
	{
		if (_angle <= 0)
		{
			_angle = 360;
		}

		_animRotate(_angle - 90);
	}

	/// <summary>
	/// From 270 or more the angle is first set to -90, so the target is 0 and the board turns from
	/// -90 to 0.
	/// </summary>
	public void rotateRight()
	{
		if (_angle >= 270)
		{
			_angle = -90;
		}

		_animRotate(_angle + 90);
	}

	/// <summary>
	/// When component enabled initialize game
	/// </summary>
	private void OnEnable()
	{
		// Sets up a fresh session each time the board is enabled; OnDisable undoes the same steps.
		timeBar.gameObject.SetActive(GameController.instance.useTimer);
		// Ranks fill from both ends: _lastPlace starts at the player count for players who finish
		// their cards, and _firstPlace starts at 0 for players who drop out or get blocked.
		_lastPlace = GameController.instance.players.Length;
		_firstPlace = 0;
		gemCount = new Dictionary<GemColor, int>();
		gemCount.Add(GemColor.Blue, 0);
		gemCount.Add(GemColor.Red, 0);
		gemCount.Add(GemColor.Green, 0);
		gemCount.Add(GemColor.Yellow, 0);
		// Every cell except the white centre starts empty, which is 80 on a 9 by 9 board.
		gemCount.Add(GemColor.None, _w * _h - 1);

		GameController.instance.isPaused = false;

		_goTurnTips.SetActive(true);

		setViewActive(true);
		// Assigning the stored value back runs the setter, which refreshes the accept slots and
		// buttons.
		isAcceptable = isAcceptable;

		_rotPos = 0f;
		_angle = 0;
		_oldAngle = 0;
		_carousel.interactable = true;

		// Integer halves, so a 9 by 9 board puts the white gem at (4, 4).
		whiteX = _w / 2;
		whiteY = _h / 2;
		// On the first enable tiles is still null here, and _selectColor checks for that before
		// touching the grid.
		_selectColor(GemColor.None);
		_selected1X = -1;
		_selected2X = -1;
		GameController.instance.gui.hud.SetActive(true);
		_carousel.gameObject.SetActive(true);
		for (int i = 0; i < GameController.instance.players.Length; ++i)
		{
			for (int j = 0; j < GameController.instance.players[i].cards.Length; ++j)
			{
				_carousel.addCard(GameController.instance.players[i], j);
			}
		}

		for (int i = 0; i < _acceptButtons.Count; ++i)
		{
			_acceptButtons[i].disabled = true;
		}

		GameController.instance.rankedPlayers = new List<Player>();
		GameController.instance.playerRanks = new List<int>();

		// These listeners are removed in OnDisable, so enabling the board again does not register
		// them twice.
		_buttonApply.onClick.AddListener(_acceptMove);
		_buttonRevert.onClick.AddListener(_revert);
		_buttonLeft.onClick.AddListener(rotateLeft);
		_buttonRight.onClick.AddListener(rotateRight);
		buttonFocus.button.onClick.AddListener(_focusOnCurrentPlayerCard);

		// _nextPlayer advances the index before using it, so the first player is the one after
		// this random index, which is still a random pick. An AI coroutine started there first
		// waits, so the grid below is built before it acts.
		_playerIndex = Random.Range(0, GameController.instance.players.Length);
		_nextPlayer();

		for (int i = 0; i < _colorSelects.Length; ++i)
		{
			_colorSelects[i].onClick += _selectColor;
		}

		tiles = new GemColor[_w, _h];
		_tileViews = new BaseTileView[_w, _h];
		// Centres the grid on the board's origin: with _w 9 and _tileOffset.x 1, the columns run
		// from x = -4 to 4.
		Vector2 position = -new Vector3((_w - 1) * _tileOffset.x, (_h - 1) * _tileOffset.y) / 2;
		for (int h = 0; h < _h; ++h)
		{
			position.x = (-(_w - 1) * _tileOffset.x / 2);
			for (int w = 0; w < _w; ++w)
			{
				var obj = Instantiate(_tilePrefab);
				obj.transform.SetParent(transform);
				obj.transform.localRotation = Quaternion.identity;
				obj.transform.localPosition = position;
				var t = obj.GetComponent<BaseTileView>();
				tiles[w, h] = GemColor.None;
				_tileViews[w, h] = t;
				t.x = w;
				t.y = h;
				// Tile clicks and drags call _selectTile and _selectDragTile with that tile's own
				// coordinates.
				t.onClick += _selectTile;
				t.onDrag += _selectDragTile;
				position.x += _tileOffset.x;
			}

			position.y += _tileOffset.y;
		}

		// The white centre starts Active and opens its four neighbours, which are the only
		// playable cells on the first turn.
		_tileViews[whiteX, whiteY].state = TileState.Active;
		setGem(whiteX, whiteY, GemColor.White);
		activateNeightbors(whiteX, whiteY);
		_highlightActive();
	}

	private void Update()
	{
		// The turn timer runs only when the timer option is on and no window is open. When it runs
		// out, _nextPlayer commits any pending move or passes the turn.
		if (GameController.instance.useTimer && !GameController.instance.gui.anyWindowOpened)
		{
			_timer -= Time.deltaTime;
			timeBar.value = _timer / _maxTime;
			if (_timer <= 0f)
			{
				_nextPlayer();
			}
		}

		// Escape first closes a zoomed carousel. Otherwise it undoes a pending move if its confirm
		// button is visible and enabled, and in all other cases it opens the pause window.
		if (Input.GetKeyDown(KeyCode.Escape) && !GameController.instance.gui.anyWindowOpened && !_winEliminationScreen.activeSelf && !_winScreen.activeSelf)
		{
			if (_carousel.isZooming)
			{
				_carousel.zoomClick();
			}
			else
			{
				if (_gemPlaced || _gemsSwapped)
				{
					if (_acceptButtons[0].gameObject.activeSelf && !_acceptButtons[0].disabled)
					{
						_revert();
						return;
					}
				}
				SoundManager.Play("uiButton");
				GameController.instance.gui.goPause.SetActive(true);
			}

			return;
		}

		if (_gearRotating)
		{
			// Opening a window or starting a win animation ends the drag, but this frame's angle
			// is still applied.
			if (GameController.instance.gui.anyWindowOpened || _animState != 0)
			{
				endRotation();
			}

			// Drag amount in degrees since beginRotation, with the sign flipped, wrapped into -180
			// to 180; a raw 200, for example, becomes -160.
			_gearAngle = (Mathf.Atan2(Input.mousePosition.y - (Screen.height * 0.65f), Input.mousePosition.x - Screen.width / 2) - _rotPos) * -Mathf.Rad2Deg;
			if (_gearAngle < -180) // Righting
			{
				_gearAngle += 360f;
			}

			if (_gearAngle > 180) // Lefting
			{
				_gearAngle -= 360f;
			}

			var a = _angle + _gearAngle;
			// A clink plays each time the board has turned more than 30 degrees from where the
			// last clink played.
			if (Mathf.DeltaAngle(a, _clinkAngle) > 30 || Mathf.DeltaAngle(a, _clinkAngle) < -30)
			{
				_clinkAngle = a;
				SoundManager.Play("gearClink");
			}

			// Uses Euler(90, angle, 0), the same form as every other rotation in this class, and
			// gives the gears the same angle.
			transform.rotation = Quaternion.Euler(90, a, 0);
			for (int i = 0; i < _rotElements.Length; ++i)
			{
				_rotElements[i].rotate(a);
			}
		}

		// A shake is checked once the cooldown has run out. The S key, or a rise of more than 0.5
		// in acceleration magnitude since the last frame, shakes every gem and starts a new
		// cooldown of _shakeDelay seconds.
		_shakeCooldown -= Time.deltaTime;
		if (_shakeCooldown <= 0f)
		{
			if (Input.GetKeyDown(KeyCode.S) || Input.acceleration.magnitude - _shakeAngle > 0.5f)
			{
				_shakeCooldown = _shakeDelay;
				for (int i = 0; i < _tileViews.GetLength(0); ++i)
				{
					for (int j = 0; j < _tileViews.GetLength(1); ++j)
					{
						if (_tileViews[i, j].gem)
						{
							_tileViews[i, j].gem.shake();
						}
					}
				}
			}
		}

		// Stored every frame, even during the cooldown, so each rise is measured against the
		// previous frame.
		_shakeAngle = Input.acceleration.magnitude;

		// A queued card plays the win sequence; otherwise a rotation runs. Once _animProgress
		// reaches 1 with _animState at 0, this block is skipped.
		if (_animProgress < 1f || _animState != 0)
		{
			if (_machedCards.Count > 0)
			{
				// In the win sequence _animProgress counts seconds rather than a fraction from 0
				// to 1.
				_animProgress += Time.deltaTime;
				switch (_animState)
				{
					// Starting win animation
					case 0:
						if (_gearRotating)
						{
							// Do end rotation
							endRotation();
							rotate(_angle);
						}

						_buttonSettings.interactable = false;
						_buttonHelp.interactable = false;
						// Focuses the carousel on the first queued card and keeps its view for the
						// later steps and for EndWin.
						_winCard = _carousel.focusOnCard(_machedCards[0]);
						++_animState;
						break;
					case 1:
						// After 0.2 s a result screen appears: the elimination screen for an
						// unblocked card in elimination mode or a blocked card in normal mode, and
						// the win screen otherwise.
						if (_animProgress >= 0.2f)
						{
							if (GameController.instance.isElimination && !_winCard.card.blocked ||
								!GameController.instance.isElimination && _winCard.card.blocked)
							{
								_winEliminationScreen.SetActive(true);
								SoundManager.Play("loose");
								SoundManager.Play("laugh");
							}
							else
							{
								SoundManager.Play("win");
								SoundManager.Play("win2");
								SoundManager.Play("laugh");
								_winScreen.SetActive(true);
							}

							++_animState;
						}

						break;
					case 2:
						// Only an unblocked card plays Win on the gems at its machedX and machedY
						// cells.
						if (!_machedCards[0].blocked)
						{
							for (int i = 0; i < _machedCards[0].machedX.Length; ++i)
							{
								if (_tileViews[_machedCards[0].machedX[i], _machedCards[0].machedY[i]].gem)
								{
									_tileViews[_machedCards[0].machedX[i], _machedCards[0].machedY[i]].gem.Win();
								}
							}
						}

						_carousel.interactable = false;
						++_animState;
						break;
					case 3:
						// Raises the card from 0 to winCardHeight over animTime after the 0.2 s
						// delay; with animTime 0.5, for example, the card is halfway up at 0.45 s.
						if (_animProgress >= 0.2f + animTime)
						{
							++_animState;
							_winCard.winOffset = winCardHeight;
						}
						else if (_winCard)
						{
							_winCard.winOffset = Mathf.Lerp(0f, winCardHeight, (_animProgress - 0.2f) / animTime);
						}

						break;
					case 4:
						// The card is marked matched only after its animation, and from then on
						// the checks in _acceptMove skip it.
						_machedCards[0].isMatched = true;
						++_animState;
						break;
					// Waits here until EndWin resets _animState.
					case 5:
						break;
				}
			}
			else
			{
				// Rotation progress is divided by _rotTime, so a turn takes _rotTime seconds.
				_animProgress += Time.deltaTime / _rotTime;

				if (_animProgress >= 1)
				{
					// A turn of the gear may end at -90 or 360: the drags read 0, 90, 180 or 270
					_angle = Mathf.Repeat(Mathf.Round(_angle), 360);
					_endAnim();
				}
				else
				{
					// Eases between the two angles with _rotationCurve and scales the board by
					// sin(progress × π), which peaks halfway; with _scale 0.1 the board reaches
					// 1.1 at progress 0.5 and is back to 1 at the end.
					float f = _oldAngle + (_angle - _oldAngle) * _rotationCurve.Evaluate(_animProgress);
					transform.rotation = Quaternion.Euler(90, f, 0);
					for (int i = 0; i < _rotElements.Length; ++i)
					{
						_rotElements[i].rotate(f);
					}

					transform.localScale = Vector3.one * (1 + Mathf.Sin(_animProgress * Mathf.PI) * _scale);
				}
			}
		}
		else if (Input.GetKeyDown(KeyCode.Escape) && !GameController.instance.gui.anyWindowOpened && !_winEliminationScreen.activeSelf && !_winScreen.activeSelf)
		{
			GameController.instance.gui.goPause.SetActive(true);
			SoundManager.Play("uiButton");
		}

		GameController.instance.isPressed = false;
	}

	/// <summary>
	/// Ends the animation.
	/// </summary>
	private void _endAnim()
	{
		// Shows the ribbon objects again, snaps the board and gears to _angle, and resets the
		// scale pulse.
		for (int i = 0; i < _ribbonMode.Length; ++i)
		{
			_ribbonMode[i].SetActive(true);
		}

		transform.rotation = Quaternion.Euler(90, _angle, 0);
		for (int i = 0; i < _rotElements.Length; ++i)
		{
			_rotElements[i].rotate(_angle);
		}

		transform.localScale = Vector3.one;
	}

	/// <summary>
	/// Rotate board
	/// </summary>
	/// <param name="f">Floating Point Angle.</param>
	public void rotate(float f)
	{
		// Applies the stored _angle to the board and the gears.
		transform.rotation = Quaternion.Euler(90, _angle, 0);
		for (int i = 0; i < _rotElements.Length; ++i)
		{
			_rotElements[i].rotate(_angle);
		}
	}

	/// <summary>
	/// Called when component disables - remove listeners
	/// </summary>
	private void OnDisable()
	{
		// Forces portrait orientation and hides the board view as the session ends.
		Screen.orientation = ScreenOrientation.Portrait;
		setViewActive(false);
		if (GameController.instance.gui.hud != null)
		{
			GameController.instance.gui.hud.SetActive(false);
		}

		// Pending moves are dropped without being reverted; the grid itself is destroyed below.
		_gemsSwapped = false;
		_gemPlaced = false;
		_carousel.interactable = false;

		_buttonApply.onClick.RemoveListener(_acceptMove);
		_buttonRevert.onClick.RemoveListener(_revert);
		_buttonLeft.onClick.RemoveListener(rotateLeft);
		_buttonRight.onClick.RemoveListener(rotateRight);
		buttonFocus.button.onClick.RemoveListener(_focusOnCurrentPlayerCard);

		for (int i = 0; i < _colorSelects.Length; ++i)
		{
			_colorSelects[i].onClick -= _selectColor;
		}

		for (int i = 0; i < _tileViews.GetLength(0); ++i)
		{
			for (int j = 0; j < _tileViews.GetLength(1); ++j)
			{
				// After the tile objects are destroyed, the _tileViews entries compare equal to
				// null, which the highlight helpers check in the next session.
				Destroy(_tileViews[i, j].gameObject);
			}
		}

		if (_carousel)
		{
			_carousel.gameObject.SetActive(false);
		}

		// Resets the board's rotation, matching the angle of 0 that OnEnable sets.
		transform.rotation = Quaternion.Euler(90, 0, 0);
	}

	/// <summary>
	/// focuses on current player card
	/// </summary>
	private void _focusOnCurrentPlayerCard()
	{
		// Shows a random card of the current player, not a particular one.
		_carousel.focusOnCard(currentPlayer.cards[Random.Range(0, currentPlayer.cards.Length)]);
	}

	private void _acceptMove()
	{
		// Used by the apply button: commits the pending move with no delay.
		_acceptMoveCoroutine = StartCoroutine(_acceptMove(0));
	}

	/// <summary>
	/// Activates next player
	/// </summary>
	private void _nextPlayer()
	{
		// A waiting automatic acceptance is stopped first, so the move is not committed twice.
		if (_acceptMoveCoroutine != null)
		{
			StopCoroutine(_acceptMoveCoroutine);
		}

		// Accepting pending move
		if (gemsSwapped || gemPlaced)
		{
			// The turn passes only after the pending move is accepted; _acceptMove calls back here
			// when no card was queued.
			_timer = _maxTime;
			_acceptMove();
			return;
		}
		else
		{
			deselectTile();
			_selectColor(GemColor.None);
		}

		holdedGem.setColor(GemColor.None);
		_carousel.isHolding = false;
		_timer = _maxTime;

		// Setting next active player
		int c = 50;
		// Steps forward with wrap-around, skipping inactive players, and gives up after 50 steps;
		// with 3 players and index 2, the next index is 0. If nobody is active, the loop stops on
		// whatever index it reached.
		do
		{
			c--;
			if (++_playerIndex >= GameController.instance.players.Length)
			{
				_playerIndex -= GameController.instance.players.Length;
			}
		}
		while (!GameController.instance.players[_playerIndex].active && c > 0);

		currentPlayer = GameController.instance.players[_playerIndex];
		// Turn tips appear only on a player's first turn and only when tips are enabled;
		// isFirstTurn is then cleared.
		if (currentPlayer.isFirstTurn && GameController.instance.isTipped)
		{
			_goTurnTips.SetActive(true);
			currentPlayer.isFirstTurn = false;
		}
		else
		{
			_goTurnTips.SetActive(false);
		}

		for (int i = 0; i < _textsPlayerTurn.Count; ++i)
		{
			_textsPlayerTurn[i].text = currentPlayer.name;
		}

		// Check if AI
		if (currentPlayer.isAI)
		{
			// The AI coroutine starts only while the board is active, because _checkElimination or
			// _checkNormal may have just disabled it.
			if (gameObject.activeSelf)
			{
				StartCoroutine(_doAI());
			}
		}
		else
		{
			goTurnWindow.SetActive(true);
		}

		_isNextPlayer = true;
	}

	/// <summary>
	/// Activates tiles around some tile
	/// </summary>
	/// <param name="x">The x coordinate.</param>
	/// <param name="y">The y coordinate.</param>
	public void activateNeightbors(int x, int y)
	{
		// Makes the four orthogonal neighbours playable and overwrites whatever state they had,
		// including Selected; neighbours off the board are skipped.
		if (isOnBoard(x - 1, y))
		{
			_tileViews[x - 1, y].state = TileState.Active;
		}

		if (isOnBoard(x + 1, y))
		{
			_tileViews[x + 1, y].state = TileState.Active;
		}

		if (isOnBoard(x, y - 1))
		{
			_tileViews[x, y - 1].state = TileState.Active;
		}

		if (isOnBoard(x, y + 1))
		{
			_tileViews[x, y + 1].state = TileState.Active;
		}
	}

	/// <summary>
	/// Sets the gem.
	/// </summary>
	/// <param name="x">The x coordinate.</param>
	/// <param name="y">The y coordinate.</param>
	/// <param name="color">Color.</param>
	public void setGem(int x, int y, GemColor color)
	{
		// Keeps the model and the view in step. gemCount is not changed here, because _acceptMove
		// counts a placement when it is accepted.
		tiles[x, y] = color;
		_tileViews[x, y].placeGem(color);
	}

	/// <summary>
	/// Swaps the gems.
	/// </summary>
	/// <param name="x1">X1.</param>
	/// <param name="y1">Y1.</param>
	/// <param name="x2">X2.</param>
	/// <param name="y2">Y2.</param>
	public void swapGems(int x1, int y1, int x2, int y2)
	{
		// Keeps whiteX and whiteY on the white gem when it is one of the swapped cells.
		if (x1 == whiteX && y1 == whiteY)
		{
			whiteX = x2;
			whiteY = y2;
		}
		else if (x2 == whiteX && y2 == whiteY)
		{
			whiteX = x1;
			whiteY = y1;
		}

		GemColor temp = tiles[x1, y1];
		tiles[x1, y1] = tiles[x2, y2];
		tiles[x2, y2] = temp;
		// The gem objects are exchanged between the two views as well as the colours in tiles.
		var a = _tileViews[x1, y1].gem;
		_tileViews[x1, y1].takeGem(_tileViews[x2, y2].gem);
		_tileViews[x2, y2].takeGem(a);
		// Any chosen colour is dropped after a swap.
		if (_selectedColor != GemColor.None)
		{
			_selectColor(GemColor.None);
		}
	}

	/// <summary>
	/// Determines whether this instance is on board the specified x y.
	/// </summary>
	/// <returns><c>true</c> if this instance is on board the specified x y; otherwise, <c>false</c>.</returns>
	/// <param name="x">The x coordinate.</param>
	/// <param name="y">The y coordinate.</param>
	public bool isOnBoard(int x, int y)
	{
		// Valid cells run from 0 to _w - 1 and from 0 to _h - 1; on a 9 by 9 board (8, 0) is
		// inside, and (9, 0) and (-1, 4) are outside.
		return (x >= 0 && y >= 0 && x < _w && y < _h);
	}

	/// <summary>
	/// Sets the tips active.
	/// </summary>
	/// <param name="val">If set to <c>true</c> value.</param>
	public void setTipsActive(bool val)
	{
		// Marks every player as on their first turn, so _nextPlayer shows each of them the turn
		// tips again when tips are enabled.
		for (int i = 0; i < GameController.instance.players.Length; ++i)
		{
			GameController.instance.players[i].isFirstTurn = true;
		}
	}

	/// <summary>
	/// Create a win animation with specific cards
	/// </summary>
	public void win()
	{
		// Does nothing while a win animation is queued. Otherwise it gives the current player's
		// first card a plus-shaped set of matched cells around (3, 3) and queues it, which starts
		// the sequence in Update.
		if (_machedCards.Count > 0)
		{
			return;
		}

		currentPlayer.cards[0].machedX = new int[]{ 3, 2, 3, 4, 3 };
		currentPlayer.cards[0].machedY = new int[]{ 2, 3, 3, 3, 4 };
		_machedCards.Add(currentPlayer.cards[0]);
		_animProgress = 0;
	}

	/// <summary>
	/// Ends win animation
	/// </summary>
	public void EndWin()
	{
		// For an unblocked card, ends the gem effects on its matched cells, then restores the
		// interface and hides both result screens.
		if (!_machedCards[0].blocked)
		{
			for (int i = 0; i < _machedCards[0].machedX.Length; ++i)
			{
				if (_tileViews[_machedCards[0].machedX[i], _machedCards[0].machedY[i]].gem)
				{
					_tileViews[_machedCards[0].machedX[i], _machedCards[0].machedY[i]].gem.endWin();
				}
			}
		}

		_carousel.interactable = true;
		_buttonSettings.interactable = true;
		_buttonHelp.interactable = true;
		_winScreen.SetActive(false);
		_winEliminationScreen.SetActive(false);
		_winCard.winOffset = 0f;
		// The finished card leaves the queue and the carousel, and _animState goes back to 0 so
		// the next card, if any, can start.
		_machedCards.RemoveAt(0);
		_carousel.removeCard(_winCard.gameObject);
		_animState = 0;

		// After the last queued card, the end-of-game check for the current mode runs,
		// _animProgress is set to 1 so Update stops animating, and the turn passes. Otherwise
		// progress 0 starts the next card.
		if (_machedCards.Count == 0)
		{
			if (GameController.instance.isElimination)
			{
				_checkElimination();
			}
			else
			{
				_checkNormal();
			}

			_animProgress = 1f;
			_nextPlayer();
		}
		else
		{
			_animProgress = 0f;
		}
	}

	/// <summary>
	/// Does movement AI
	/// </summary>
	private IEnumerator _doAI()
	{
		// Waits a random 2 to 5 seconds, then plays through the same selection methods a human
		// uses; for an AI player these end in automatic acceptance rather than waiting for the
		// buttons.
		yield return new WaitForSeconds(Random.Range(2.0f, 5.0f));

		if (GameController.instance.isElimination)
		{
			_aiSelectEnemyTile();
		}
		else
		{
			_aiSelectOwnTile();
		}
	}

	private void _aiSelectColor()
	{
		if (GameController.instance.isElimination)
		{
			List<GemColor> choose = new List<GemColor>(4);
			choose.Add(GemColor.Blue);
			choose.Add(GemColor.Green);
			choose.Add(GemColor.Yellow);
			choose.Add(GemColor.Red);
			choose.Remove(currentPlayer.cards[0].color1);
			choose.Remove(currentPlayer.cards[0].color2);
			_selectColor(choose[Random.Range(0, 2)]);
		}
		else
		{
			switch (Random.Range(0, 2))
			{
				case 0:
					_selectColor(currentPlayer.cards[0].color1);
					break;

				case 1:
					_selectColor(currentPlayer.cards[0].color2);
					break;
			}
		}
	}

	private void _aiSelectEnemyTile()
	{
		// The candidates are the empty Active tiles, the only cells a gem can be placed on.
		List<Vector2> fields = new List<Vector2>();
		for (int x = 0; x < _tileViews.GetLength(0); ++x)
		{
			for (int y = 0; y < _tileViews.GetLength(1); ++y)
			{
				if (tiles[x, y] == GemColor.None && _tileViews[x, y].state == TileState.Active)
				{
					fields.Add(new Vector2(x, y));
				}
			}
		}

		// Scores every candidate for each colour with the current player's first card, then adds
		// the score that colour gets from every other player's first card.
		int[] redValue = _tilesValuesForCardUsingColor(currentPlayer.cards[0], GemColor.Red, fields);
		int[] greenValue = _tilesValuesForCardUsingColor(currentPlayer.cards[0], GemColor.Green, fields);
		int[] blueValue = _tilesValuesForCardUsingColor(currentPlayer.cards[0], GemColor.Blue, fields);
		int[] yellowValue = _tilesValuesForCardUsingColor(currentPlayer.cards[0], GemColor.Yellow, fields);

		int[] temp;
		for (int p = 0; p < GameController.instance.players.Length; ++p)
		{
			if (GameController.instance.players[p] != currentPlayer)
			{
				temp = _tilesValuesForCardUsingColor(GameController.instance.players[p].cards[0], GemColor.Red, fields);
				for (int i = 0; i < redValue.Length; ++i)
				{
					redValue[i] += temp[i];
				}

				temp = _tilesValuesForCardUsingColor(GameController.instance.players[p].cards[0], GemColor.Green, fields);
				for (int i = 0; i < greenValue.Length; ++i)
				{
					greenValue[i] += temp[i];
				}

				temp = _tilesValuesForCardUsingColor(GameController.instance.players[p].cards[0], GemColor.Blue, fields);
				for (int i = 0; i < blueValue.Length; ++i)
				{
					blueValue[i] += temp[i];
				}

				temp = _tilesValuesForCardUsingColor(GameController.instance.players[p].cards[0], GemColor.Yellow, fields);
				for (int i = 0; i < yellowValue.Length; ++i)
				{
					yellowValue[i] += temp[i];
				}
			}
		}

		// For each colour, finds the lowest score and the candidates that reach it.
		List<Vector2> redBest = new List<Vector2>();
		int redMin = redValue.Min();
		for (int i = 0; i < fields.Count; ++i)
		{
			if (redValue[i] == redMin)
			{
				redBest.Add(fields[i]);
			}
		}

		List<Vector2> greenBest = new List<Vector2>();
		int greenMin = greenValue.Min();
		for (int i = 0; i < fields.Count; ++i)
		{
			if (greenValue[i] == greenMin)
			{
				greenBest.Add(fields[i]);
			}
		}

		List<Vector2> blueBest = new List<Vector2>();
		int blueMin = blueValue.Min();
		for (int i = 0; i < fields.Count; ++i)
		{
			if (blueValue[i] == blueMin)
			{
				blueBest.Add(fields[i]);
			}
		}

		List<Vector2> yellowBest = new List<Vector2>();
		int yellowMin = yellowValue.Min();
		for (int i = 0; i < fields.Count; ++i)
		{
			if (yellowValue[i] == yellowMin)
			{
				yellowBest.Add(fields[i]);
			}
		}

		Vector2 p1 = new Vector2();

		// The colour with the highest of these minimums is chosen, with ties going to blue, then
		// green, red and yellow. One of its best candidates is picked at random, falling back to
		// any candidate.
		if (blueMin >= greenMin && blueMin >= redMin && blueMin >= yellowMin)
		{
			p1 = blueBest.Count > 0 ? blueBest[Random.Range(0, blueBest.Count)] : fields[Random.Range(0, fields.Count)];
			_selectColor(GemColor.Blue);
		}
		else if (greenMin >= blueMin && greenMin >= redMin && greenMin >= yellowMin)
		{
			p1 = greenBest.Count > 0 ? greenBest[Random.Range(0, greenBest.Count)] : fields[Random.Range(0, fields.Count)];
			_selectColor(GemColor.Green);
		}
		else if (redMin >= greenMin && redMin >= blueMin && redMin >= yellowMin)
		{
			p1 = redBest.Count > 0 ? redBest[Random.Range(0, redBest.Count)] : fields[Random.Range(0, fields.Count)];
			_selectColor(GemColor.Red);
		}
		else if (yellowMin >= greenMin && yellowMin >= redMin && yellowMin >= blueMin)
		{
			p1 = yellowBest.Count > 0 ? yellowBest[Random.Range(0, yellowBest.Count)] : fields[Random.Range(0, fields.Count)];
			_selectColor(GemColor.Yellow);
		}

		// The colour is chosen before the tile, so _selectTile places the gem at once.
		_selectTile((int)p1.x, (int)p1.y);
	}

	/// <summary>
	/// Picks a random candidate with the highest score for the player's own first card, then places
	/// one of that card's two colours at random.
	/// </summary>
	private void _aiSelectOwnTile()
	{
		List<Vector2> fields = new List<Vector2>();
		for (int x = 0; x < _tileViews.GetLength(0); ++x)
		{
			for (int y = 0; y < _tileViews.GetLength(1); ++y)
			{
				if (tiles[x, y] == GemColor.None && _tileViews[x, y].state == TileState.Active)
				{
					fields.Add(new Vector2(x, y));
				}
			}
		}

		int[] values = _tilesValuesForCard(currentPlayer.cards[0], fields);

		List<Vector2> best = new List<Vector2>();
		int max = values.Max();
		for (int i = 0; i < fields.Count; ++i)
		{
			if (values[i] == max)
			{
				best.Add(fields[i]);
			}
		}

		Vector2 p1 = best.Count > 0 ? best[Random.Range(0, best.Count)] : fields[Random.Range(0, fields.Count)];
		// Here the tile is selected first and the colour second, so _selectColor places the gem on
		// the selected empty tile.
		_selectTile((int)p1.x, (int)p1.y);
		_selectColor(Random.Range(0, 2) == 1 ? currentPlayer.cards[0].color1 : currentPlayer.cards[0].color2);
	}

	/// <summary>
	/// Scores candidate fields for card c by laying its five-cell pattern with each cell in turn on
	/// the white gem, in four rotations. The result is indexed by position in fields, and its
	/// length is tiles.Length.
	/// </summary>
	private int[] _tilesValuesForCard(Card c, List<Vector2> fields)
	{
		int[] ptX = c.patternX;
		int[] ptY = c.patternY;
		int[] values = new int[tiles.Length];
		int start1;
		int start2;
		int p;
		int dif;
		int dif2;

		for (int i = 0; i < 5; ++i)
		{
			// This loop uses the offsets (ptX, ptY); the later loops use (ptY, -ptX), (-ptX, -ptY)
			// and (-ptY, ptX), each anchored so that pattern cell i lands on the white gem.
			start1 = whiteX - ptX[i];
			start2 = whiteY - ptY[i];
			p = -1;
			dif = 0;
			dif2 = 0;
			for (int j = 0; j < 5; ++j)
			{
				if (i == j) continue;
				Vector2 tp = new Vector2(start1 + ptX[j], start2 + ptY[j]);
				// A cell off the board sets dif to -1, and later cells can still raise it.
				if (tp.x < 0 || tp.y < 0 || tp.x >= _w || tp.y >= _h)
				{
					dif = -1;
					continue;
				}

				// p ends as the index of the last candidate field found among this placement's
				// cells; it is not reset between cells.
				for (int k = 0; k < fields.Count; ++k)
				{
					if (fields[k] == tp)
					{
						p = k;
					}
				}

				if (p >= 0)
				{
					// The card's own colours add 1, the white gem adds 2, and any other gem counts
					// as a conflict in dif2.
					if (tiles[(int)tp.x, (int)tp.y] == c.color1 || tiles[(int)tp.x, (int)tp.y] == c.color2)
					{
						dif++;
					}
					else if (tiles[(int)tp.x, (int)tp.y] == GemColor.White)
					{
						dif += 2;
					}
					else if (tiles[(int)tp.x, (int)tp.y] != GemColor.None)
					{
						dif2++;
					}
				}
			}

			if (p >= 0)
			{
				// The score is sign(dif) × dif² − dif2², added to candidate p. dif 3 with dif2 1
				// gives 9 − 1 = 8, dif -1 gives -1, and dif 0 gives -dif2².
				values[p] += (dif > 0 ? 1 : -1) * dif * dif - dif2 * dif2;
			}
		}

		for (int i = 0; i < 5; ++i)
		{
			start1 = whiteX - ptY[i];
			start2 = whiteY + ptX[i];
			p = -1;
			dif = 0;
			dif2 = 0;
			for (int j = 0; j < 5; ++j)
			{
				if (i == j) continue;
				Vector2 tp = new Vector2(start1 + ptY[j], start2 - ptX[j]);
				if (tp.x < 0 || tp.y < 0 || tp.x >= _w || tp.y >= _h)
				{
					dif = -1;
					continue;
				}

				for (int k = 0; k < fields.Count; ++k)
				{
					if (fields[k] == tp)
					{
						p = k;
					}
				}

				if (p >= 0)
				{
					if (tiles[(int)tp.x, (int)tp.y] == c.color1 || tiles[(int)tp.x, (int)tp.y] == c.color2)
					{
						dif++;
					}
					else if (tiles[(int)tp.x, (int)tp.y] == GemColor.White)
					{
						dif += 2;
					}
					else if (tiles[(int)tp.x, (int)tp.y] != GemColor.None)
					{
						dif2++;
					}
				}
			}

			if (p >= 0)
			{
				values[p] += (dif > 0 ? 1 : -1) * dif * dif - dif2 * dif2;
			}
		}

		for (int i = 0; i < 5; ++i)
		{
			start1 = whiteX + ptX[i];
			start2 = whiteY + ptY[i];
			p = -1;
			dif = 0;
			dif2 = 0;
			for (int j = 0; j < 5; ++j)
			{
				if (i == j) continue;
				Vector2 tp = new Vector2(start1 - ptX[j], start2 - ptY[j]);
				if (tp.x < 0 || tp.y < 0 || tp.x >= _w || tp.y >= _h)
				{
					dif = -1;
					continue;
				}

				for (int k = 0; k < fields.Count; ++k)
				{
					if (fields[k] == tp)
					{
						p = k;
					}
				}

				if (p >= 0)
				{
					if (tiles[(int)tp.x, (int)tp.y] == c.color1 || tiles[(int)tp.x, (int)tp.y] == c.color2)
					{
						dif++;
					}
					else if (tiles[(int)tp.x, (int)tp.y] == GemColor.White)
					{
						dif += 2;
					}
					else if (tiles[(int)tp.x, (int)tp.y] != GemColor.None)
					{
						dif2++;
					}
				}
			}

			if (p >= 0)
			{
				values[p] += (dif > 0 ? 1 : -1) * dif * dif - dif2 * dif2;
			}
		}

		for (int i = 0; i < 5; ++i)
		{
			start1 = whiteX + ptY[i];
			start2 = whiteY - ptX[i];
			p = -1;
			dif = 0;
			dif2 = 0;
			for (int j = 0; j < 5; ++j)
			{
				if (i == j) continue;
				Vector2 tp = new Vector2(start1 - ptY[j], start2 + ptX[j]);
				if (tp.x < 0 || tp.y < 0 || tp.x >= _w || tp.y >= _h)
				{
					dif = -1;
					continue;
				}

				for (int k = 0; k < fields.Count; ++k)
				{
					if (fields[k] == tp)
					{
						p = k;
					}
				}

				if (p >= 0)
				{
					if (tiles[(int)tp.x, (int)tp.y] == c.color1 || tiles[(int)tp.x, (int)tp.y] == c.color2)
					{
						dif++;
					}
					else if (tiles[(int)tp.x, (int)tp.y] == GemColor.White)
					{
						dif += 2;
					}
					else if (tiles[(int)tp.x, (int)tp.y] != GemColor.None)
					{
						dif2++;
					}
				}
			}

			if (p >= 0)
			{
				values[p] += (dif > 0 ? 1 : -1) * dif * dif - dif2 * dif2;
			}
		}

		return values;
	}

	/// <summary>
	/// Uses the same placements and score formula as _tilesValuesForCard, but for one colour: cells
	/// already holding color add 1 to dif, and gems that are neither color nor one of the card's
	/// two colours count in dif2.
	/// </summary>
	private int[] _tilesValuesForCardUsingColor(Card c, GemColor color, List<Vector2> fields)
	{
		int[] ptX = c.patternX;
		int[] ptY = c.patternY;
		int[] values = new int[tiles.Length];
		int start1;
		int start2;
		int p;
		int dif;
		int dif2;

		for (int i = 0; i < 5; ++i)
		{
			start1 = whiteX - ptX[i];
			start2 = whiteY - ptY[i];
			p = -1;
			dif = 0;
			dif2 = 0;
			for (int j = 0; j < 5; ++j)
			{
				if (i == j) continue;
				Vector2 tp = new Vector2(start1 + ptX[j], start2 + ptY[j]);
				// A cell off the board ends this placement at once with dif -5, so the placement
				// scores -25 minus dif2².
				if (tp.x < 0 || tp.y < 0 || tp.x >= _w || tp.y >= _h)
				{
					dif = -5;
					break;
				}

				// The search stops at the first matching candidate.
				for (int k = 0; k < fields.Count; ++k)
				{
					if (fields[k] == tp)
					{
						p = k;
						break;
					}
				}

				if (p >= 0)
				{
					if (tiles[(int)tp.x, (int)tp.y] == color)
					{
						dif++;
					}
					else if (tiles[(int)tp.x, (int)tp.y] != GemColor.None && tiles[(int)tp.x, (int)tp.y] != c.color1 && tiles[(int)tp.x, (int)tp.y] != c.color2)
					{
						dif2++;
					}
				}
			}

			if (p >= 0)
			{
				values[p] += (dif > 0 ? 1 : -1) * dif * dif - dif2 * dif2;
			}
		}

		for (int i = 0; i < 5; ++i)
		{
			start1 = whiteX - ptY[i];
			start2 = whiteY + ptX[i];
			p = -1;
			dif = 0;
			dif2 = 0;
			for (int j = 0; j < 5; ++j)
			{
				if (i == j) continue;
				Vector2 tp = new Vector2(start1 + ptY[j], start2 - ptX[j]);
				if (tp.x < 0 || tp.y < 0 || tp.x >= _w || tp.y >= _h)
				{
					dif = -5;
					break;
				}

				for (int k = 0; k < fields.Count; ++k)
				{
					if (fields[k] == tp)
					{
						p = k;
						break;
					}
				}

				if (p >= 0)
				{
					if (tiles[(int)tp.x, (int)tp.y] == color)
					{
						dif++;
					}
					else if (tiles[(int)tp.x, (int)tp.y] != GemColor.None && tiles[(int)tp.x, (int)tp.y] != c.color1 && tiles[(int)tp.x, (int)tp.y] != c.color2)
					{
						dif2++;
					}
				}
			}

			if (p >= 0)
			{
				values[p] += (dif > 0 ? 1 : -1) * dif * dif - dif2 * dif2;
			}
		}

		for (int i = 0; i < 5; ++i)
		{
			start1 = whiteX + ptX[i];
			start2 = whiteY + ptY[i];
			p = -1;
			dif = 0;
			dif2 = 0;
			for (int j = 0; j < 5; ++j)
			{
				if (i == j) continue;
				Vector2 tp = new Vector2(start1 - ptX[j], start2 - ptY[j]);
				if (tp.x < 0 || tp.y < 0 || tp.x >= _w || tp.y >= _h)
				{
					dif = -5;
					break;
				}

				for (int k = 0; k < fields.Count; ++k)
				{
					if (fields[k] == tp)
					{
						p = k;
						break;
					}
				}

				if (p >= 0)
				{
					if (tiles[(int)tp.x, (int)tp.y] == color)
					{
						dif++;
					}
					else if (tiles[(int)tp.x, (int)tp.y] != GemColor.None && tiles[(int)tp.x, (int)tp.y] != c.color1 && tiles[(int)tp.x, (int)tp.y] != c.color2)
					{
						dif2++;
					}
				}
			}

			if (p >= 0)
			{
				values[p] += (dif > 0 ? 1 : -1) * dif * dif - dif2 * dif2;
			}
		}

		for (int i = 0; i < 5; ++i)
		{
			start1 = whiteX + ptY[i];
			start2 = whiteY - ptX[i];
			p = -1;
			dif = 0;
			dif2 = 0;
			for (int j = 0; j < 5; ++j)
			{
				if (i == j) continue;
				Vector2 tp = new Vector2(start1 - ptY[j], start2 + ptX[j]);
				if (tp.x < 0 || tp.y < 0 || tp.x >= _w || tp.y >= _h)
				{
					dif = -5;
					break;
				}

				for (int k = 0; k < fields.Count; ++k)
				{
					if (fields[k] == tp)
					{
						p = k;
						break;
					}
				}

				if (p >= 0)
				{
					if (tiles[(int)tp.x, (int)tp.y] == color)
					{
						dif++;
					}
					else if (tiles[(int)tp.x, (int)tp.y] != GemColor.None && tiles[(int)tp.x, (int)tp.y] != c.color1 && tiles[(int)tp.x, (int)tp.y] != c.color2)
					{
						dif2++;
					}
				}
			}

			if (p >= 0)
			{
				values[p] += (dif > 0 ? 1 : -1) * dif * dif - dif2 * dif2;
			}
		}

		return values;
	}
}
