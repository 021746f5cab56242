/*
 * Lays out its child card views in a horizontal strip that scrolls with mouse drags and eases to a
 * card when the button is released. _offset plus the live drag distance is the one scroll value:
 * _update turns it into each child's world x and scale, while OnMouseDown and focusOnCard read it
 * back from the first child. A release picks the nearest card and starts a timed snap that Update
 * animates. A quick second click, or a short tap while zoomed, toggles isHolding, and Update then
 * enlarges and tilts the centred card.
 */
using UnityEngine;
using System.Linq;

public class Carousel : MonoBehaviour
{
	/// <summary>
	/// A press shorter than this many seconds while zoomed counts as a tap that unzooms, checked in
	/// OnMouseUpAsButton.
	/// </summary>
	private float _clickTreshold = 0.1f;
	/// <summary>
	/// Tilt of the zoomed card: _mulAngle degrees per screen-width fraction of mouse offset from
	/// centre, clamped to ±_maxAngle; e.g. mouse at the right edge gives 0.5 * -45 = -22.5, clamped
	/// to -5.
	/// </summary>
	private float _maxAngle = 5;
	private float _mulAngle = 45;

	/// <summary>
	/// While _lastClick is below this many seconds a release counts as a click: it zooms in
	/// OnMouseUpAsButton and aims the snap at the mouse in OnMouseUp.
	/// </summary>
	private float _clickTimeout = 0.25f;

	public float snapToNearestTime;
	public float snapToMyTime;

	/// <summary>
	/// Scroll value without the live drag; _update clamps _offset plus drag to [-(n-1)*spacing, 0]
	/// for n children.
	/// </summary>
	private float _offset;
	private float _startPos;
	private float _dragPos;
	private float _size;

	/// <summary>
	/// Snap animation: _focusState counts from 1 down to 0 while _offset eases from _focusStart to
	/// _focusDest.
	/// </summary>
	private float _focusState;
	private float _focusStart;
	private float _focusDest;
	private float _focusOffset;

	public float spacing;

	public float zoomScale;
	public float unzoomScale;
	public Vector3 zoomOffset;

	public AnimationCurve curveScale;

	[System.NonSerialized]
	public bool interactable;

	[SerializeField]
	private GameObject _cardPrefab;
	[SerializeField]
	public Collider _zoomCollider;

	private float _mouseDownTime;
	private float _holdTime;
	private bool _isHolding;
	public bool isHolding
	{
		get { return _isHolding; }
		set
		{
			_isHolding = value;
			_zoomCollider.enabled = value;
		}
	}

	[System.NonSerialized]
	public bool isZooming;

	private float _lastClick;
	private int _cardSound;
	private bool _cardAdded;
	private float _lastOffset;

	void OnEnable()
	{
		// The camera's visible width in world units, so dragging across the whole screen scrolls
		// by exactly _size.
		_size = Camera.main.orthographicSize * Camera.main.aspect * 2;
		// Starts past the end so the clamp in _update pulls it back; e.g. three cards, spacing 2,
		// no drag: -6 is clamped to -4, giving the last child an unscaled x of 0 and the first an
		// x of 4.
		_offset = -spacing * transform.childCount;
		_update();
	}

	void OnDisable()
	{
		// Destroy is deferred to the end of the frame, so child indices stay valid for the whole
		// loop.
		for (int i = 0; i < transform.childCount; i++)
		{
			Destroy(transform.GetChild(i).gameObject);
		}
	}

	public void setCardsActive(bool val)
	{
		for (int i = 0; i < transform.childCount; i++)
		{
			transform.GetChild(i).gameObject.SetActive(val);
		}
		// Re-runs the release logic so the strip snaps to a card after the cards are shown or
		// hidden.
		OnMouseUp();
	}

	void OnMouseUpAsButton()
	{
		if (!interactable || Board.instance.currentPlayer.isAI)
			return;

		if (GameController.instance.gui.anyWindowOpened || Board.instance.isPaused)
			return;

		if (transform.childCount == 0)
			return;

		if (_lastClick < _clickTimeout || (isHolding && Time.time < _mouseDownTime + _clickTreshold))
		{
			zoomClick();
		}

		_lastClick = 0;
	}

	public void zoomClick()
	{
		SoundManager.Play("zoomCard");
		isZooming = true;
		isHolding = !isHolding;
	}

	public void addCard(Player player, int card)
	{
		_cardAdded = true;

		CardView cardView = Instantiate(_cardPrefab).GetComponent<CardView>();
		cardView.setCard(player, card);
		cardView.transform.SetParent(transform, false);
		_offset = -spacing * transform.childCount;

		_update();
	}

	public void removeCard(GameObject card)
	{
		_cardAdded = true;
		// Detaching first matters because Destroy is deferred: childCount must already leave the
		// card out when _offset and the layout are recomputed.
		card.transform.SetParent(null);
		Destroy(card);
		_offset = -spacing * transform.childCount;

		_update();
	}

	void OnMouseDown()
	{
		if (!interactable)
			return;

		_mouseDownTime = Time.time;
		if (GameController.instance.gui.anyWindowOpened || Board.instance.isPaused)
			return;

		if (transform.childCount == 0)
			return;

		_startPos = Input.mousePosition.x;
		// Reads the scroll value back from the first child's x by dividing out the scale-based
		// stretch that _update applied.
		_offset = transform.GetChild(0).localPosition.x / (1 + (transform.GetChild(0).localScale.x - 1) * .375f);

		// Cancels any running snap so Update stops overwriting _offset during the drag.
		_focusState = 0;
	}

	void OnMouseDrag()
	{
		if (!interactable)
			return;

		if (GameController.instance.gui.anyWindowOpened || Board.instance.isPaused)
			return;

		if (transform.childCount == 0)
			return;

		if (!isHolding)
			_update();
	}

	void OnMouseUp()
	{
		if (!interactable)
			return;

		if (isHolding)
		{
			// While zoomed, a release that hits nothing tagged Card unzooms.
			var hits = Physics.RaycastAll (Camera.main.ScreenPointToRay (Input.mousePosition), 1000, LayerMask.NameToLayer("IgnoreRaycast"));
			if (!hits.Any(e => e.collider.tag == "Card"))
				zoomClick();
		}

		// A release more than 5 pixels from the press is a drag; setting _lastClick to the timeout
		// keeps it from counting as a click.
		if (Mathf.Abs(_startPos - Input.mousePosition.x) > 5)
		{
			_lastClick = _clickTimeout;
		}

		if (GameController.instance.gui.anyWindowOpened || Board.instance.isPaused)
			return;

		if (transform.childCount == 0)
			return;

		float centerPos = 0;
		// A click aims at the card under the mouse; e.g. mouse at 3/4 of the width with _size 10
		// gives (0.75 - 0.5) * 10 * 0.75 = 1.875. After a drag the target is x 0.
		if (_lastClick < _clickTimeout)
			centerPos = (Input.mousePosition.x / Screen.width - .5f) * _size * .75f;

		int closest = 0;
		float distance = Mathf.Abs(transform.GetChild(0).localPosition.x - centerPos);
		for (int i = 1; i < transform.childCount; i++)
		{
			float newDist = Mathf.Abs(transform.GetChild(i).localPosition.x - centerPos);
			if (newDist < distance)
			{
				closest = i;
				distance = newDist;
			}
		}

		Board.instance.buttonFocus.disabled = Board.instance.currentPlayer.cards[0] == transform.GetChild(closest).GetComponent<CardView>().card;
		focusOnCard(closest);
	}

	void _update()
	{
		if (transform.childCount == 0)
			return;

		// Clamps using the last child's position, whose range [0, (n-1)*spacing] bounds the whole
		// strip; _dragPos keeps the unclamped value for the sound check.
		_dragPos = _offset + (Input.mousePosition.x - _startPos) / Screen.width * _size + (transform.childCount - 1) * spacing;
		if (_dragPos < 0)
			_offset -= _dragPos;
		if (_dragPos > spacing * (transform.childCount - 1))
			_offset += spacing * (transform.childCount - 1) - _dragPos;

		// The swipe sound plays when the rounded card index changes during a plain drag (offset
		// unchanged since the last call) or a snap, but not right after a card was added or
		// removed.
		if (Mathf.RoundToInt(_dragPos / spacing) != _cardSound)
		{
			if (_lastOffset == _offset || _focusState > 0.0f)
			{
				_cardSound = Mathf.RoundToInt(_dragPos / spacing);
				if (!_cardAdded && !GameController.instance.isPaused && (!GameController.instance.gui.anyWindowOpened || (Board.instance.goTurnWindow.activeSelf && !GameController.instance.gui.startTip.activeSelf)))
					SoundManager.Play("swipeCards");
			}
		}
		_lastOffset = _offset;

		for (int i = 0; i < transform.childCount; i++)
		{
			Vector3 pos = transform.position;
			_dragPos = _offset + (Input.mousePosition.x - _startPos) / Screen.width * _size + i * spacing;
			pos.x = -_dragPos;
			// Cards grow by curveScale of their distance from the carousel's x, then their local x
			// is stretched by 37.5% of the extra scale; e.g. scale 1.4 multiplies it by 1.15.
			transform.GetChild(i).localScale = Vector3.one * curveScale.Evaluate(Mathf.Abs(pos.x - transform.position.x));
			transform.GetChild(i).position = pos;
			transform.GetChild(i).localPosition *= 1 + (transform.GetChild(i).localScale.x - 1) * .375f;
		}
	}

	void Update()
	{
		// Seconds since the last button release over the carousel.
		_lastClick += Time.deltaTime;

		if (transform.childCount == 0)
			return;

		Transform card = null;

		if (isZooming)
		{
			if (isHolding)
			{
				// _holdTime runs from 0 to 1 in 0.2 s and blends the card from its strip pose
				// toward zoomOffset and zoomScale.
				_holdTime = Mathf.Min(_holdTime + Time.deltaTime * 5, 1);

				// Index of the centred card: _dragPos holds the last child's value from _update,
				// so e.g. three cards with spacing 2 and _dragPos 2 give 3 - 1 - 1 = 1; the 0.1
				// absorbs rounding just below a multiple.
				card = transform.GetChild(transform.childCount - (int)((_dragPos + .1f) / spacing) - 1);
				card.localPosition = Vector3.Lerp(Vector3.zero, zoomOffset, _holdTime);
				card.localScale = Vector3.one * Mathf.Lerp(unzoomScale, zoomScale, _holdTime);

				card.FindChild("Card").localRotation = Quaternion.Euler(
					Mathf.Clamp((Input.mousePosition.y / Screen.width - .5f) * -_mulAngle, -_maxAngle, _maxAngle) + 90,
					Mathf.Clamp((Input.mousePosition.x / Screen.width - .5f) * -_mulAngle, -_maxAngle, _maxAngle) + 180,
					0);
			}
			else
			{
				// Counts back down at the same rate, and zooming ends when it reaches 0.
				_holdTime = Mathf.Min(1, _holdTime - Time.deltaTime * 5);
				if (_holdTime <= 0)
				{
					_holdTime = 0;
					isZooming = false;
				}

				int closest = transform.childCount - (int)((_dragPos + .1f) / spacing) - 1;

				if (closest < 0 || closest >= transform.childCount)
					return;

				card = transform.GetChild(closest);
				card.localPosition = Vector3.Lerp(Vector3.zero, zoomOffset, _holdTime);
				card.localScale = Vector3.one * Mathf.Lerp(unzoomScale, zoomScale, _holdTime);

				card.FindChild("Card").localRotation = Quaternion.Euler(90, 180, 0);
			}
		}
		else if (_focusState > 0)
		{
			float dist = _focusDest - _focusStart;

			// A snap longer than one spacing (0.02 tolerance) takes snapToMyTime in total, a
			// shorter one snapToNearestTime.
			_focusState -= Time.deltaTime / ((Mathf.Abs(dist) + .02f > spacing) ? snapToMyTime : snapToNearestTime);
			// Pinning _startPos to the mouse zeroes the drag term, so _update places the cards
			// from _offset alone.
			_startPos = Input.mousePosition.x;
			_offset = Mathf.Lerp(_focusDest, _focusStart, _focusState) + _focusOffset;

			_update();
		}
		else
		{
			// With no animation running, swipe sounds are allowed again.
			_cardAdded = false;
		}
	}

	public CardView focusOnCard(Card card)
	{
		_cardAdded = false;
		Board.instance.buttonFocus.disabled = Board.instance.currentPlayer.cards[0] == card;
		for (int i = 0; i < transform.childCount; i++)
		{
			if (transform.GetChild(i).GetComponent<CardView>().card == card)
			{
				focusOnCard(i);
				return transform.GetChild(i).GetComponent<CardView>();
			}
		}
		return null;
	}

	public void focusOnCard(int card)
	{
		_cardAdded = false;
		_startPos = Input.mousePosition.x;
		_focusState = 1;
		// _focusDest = -index * spacing centres that card, since child i sits at -(offset + i *
		// spacing).
		_focusStart = transform.GetChild(0).localPosition.x / (1 + (transform.GetChild(0).localScale.x - 1) * .375f);
		_focusOffset = 0;
		_focusDest = -card * spacing;
	}
}
