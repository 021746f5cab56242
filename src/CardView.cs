/*
 * Shows one player's card: its mesh, the player's name, a check mark that fades in after a match,
 * and focus or red-light indicators. setCard binds the view to a card and its player and
 * subscribes to their events. OnEnable and OnDisable add and remove the same handlers, so a
 * disabled view ignores changes.
 */
using UnityEngine;
using UnityEngine.UI;

public class CardView : MonoBehaviour {
	public Image check;
	[SerializeField]
	private Material _matNormal;
	[SerializeField]
	private Material _matElimination;
	[SerializeField]
	private MeshFilter _mesh;
	[SerializeField]
	private GameObject _focus;
	[SerializeField]
	private Text _playerName;
	[SerializeField]
	private float _checkTime;
	[SerializeField]
	private GameObject _redLight;
	public GameObject cross;

	[System.NonSerialized]
	public Card card;
	public Player player;
	private bool _isMached;
	private float _checkProgress;

	private float _winOffset;
	public float winOffset {
		get {
			return _winOffset; 
		}
		set {
			_winOffset = value;
			// The view rises by winOffset and moves by the same amount on z.
			transform.localPosition = new Vector3(transform.localPosition.x, -value, value);
		} 
	}

	public void setCard(Player player, int card) {
		// Calling OnDisable first unsubscribes from any card and player bound before, so rebinding
		// leaves no duplicate handlers.
		OnDisable();
        this.player = player;
		_playerName.text = this.player.name;
		this.card = this.player.cards[card];
		this.card.onMatchChanged += _matchChanged;
		this.player.onFocusChanged += _focusChanged;
		_mesh.mesh = this.player.cards[card].mesh;
	}

	private void _focusChanged(bool focus) {
		_focus.SetActive(focus);

		// The elimination material is used only when elimination mode and focus both hold.
		_mesh.GetComponent<MeshRenderer>().sharedMaterial = GameController.instance.isElimination&&focus?_matElimination:_matNormal;
	}

	void OnEnable() {
		if (card != null) {
			card.onMatchChanged += _matchChanged;
            player.onFocusChanged += _focusChanged;
		}
	}

	void OnDisable() {
		if (card != null) {
			card.onMatchChanged -= _matchChanged;
            player.onFocusChanged -= _focusChanged;
		}
	}

	void _matchChanged(bool match) {
		check.gameObject.SetActive(match);

		// The XOR shows focus when exactly one condition holds. In normal mode an unblocked card
		// is focused, and in elimination mode a blocked one is. Otherwise the red light shows.
		if (GameController.instance.isElimination ^ !card.blocked) {
			_focus.SetActive(true);
			_redLight.SetActive(false);
		} else {
			_focus.SetActive(false);
			_redLight.SetActive(true);
		}
	}

	// Update is called once per frame
	void Update () {
		if (_checkProgress < 1 && check.gameObject.activeSelf) {
			// Alpha rises linearly over _checkTime seconds and is pinned to opaque at 1.
			// _checkProgress is never reset, so the fade runs once per view.
			_checkProgress += Time.deltaTime / _checkTime;
			if (_checkProgress >= 1.0f) {
				check.color = Color.white;
			} else {
				check.color = new Color(1, 1, 1, _checkProgress);
			}
		}
	}
}
