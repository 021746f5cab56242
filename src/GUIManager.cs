/*
 * Drives the menu and leaderboard UI. Awake looks up every widget by fixed child paths and
 * registers the top-level panels in windows, and Start wires the player-count buttons and the two
 * play buttons. Pressing play builds GameController's players array from the name fields, dealing
 * each player random cards from a copy of the deck. openRanking sorts GameController's ranked
 * players by rank and lists them, while endGame closes every registered window and returns to the
 * player-count screen. anyWindowOpened lets callers check whether any registered panel is showing.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections.Generic;

/// <summary>
/// Manager of all GUI elements
/// </summary>
public class GUIManager : MonoBehaviour {

    [SerializeField]
    Color _colorGold;
    [SerializeField]
    Color _colorSilver;
    [SerializeField]
    Color _colorBronze;
    [SerializeField]
    GameObject _prefabNameField;
    [SerializeField]
    GameObject _rankPrefab;
    /// <summary>
    /// These two bound the plus and minus listeners set up in Start: players is only decremented
    /// while above _minPlayers and only incremented while below _maxFreePlayers.
    /// </summary>
    [SerializeField]
    int _minPlayers = 2;
    [SerializeField]
    int _maxFreePlayers = 3;
    [System.NonSerialized]
    public GameObject goPause;
    [System.NonSerialized]
    public GameObject goRateUs;
    [System.NonSerialized]
    public GameObject goExit;
    [System.NonSerialized]
    public GameObject hud;
    [System.NonSerialized]
    public Button buttonContinue;
    [System.NonSerialized]
    public List<I18NText> textObjective = new List<I18NText>();
    public List<I18NText> textMode = new List<I18NText>();
    [System.NonSerialized]
    public GameObject startTip;

    /// <summary>
    /// All the windows in the game (for closing in one call)
    /// </summary>
    [System.NonSerialized]
    public List<GameObject> windows = new List<GameObject>();
    /// <summary>
    /// The two play buttons, both wired to _clickPlayerNames in Start.
    /// </summary>
    List<Button> _buttonsPlayerNames = new List<Button>();
    /// <summary>
    /// Change _players through the players property so the count label and the minus button follow
    /// it; _cards is how many cards each player is dealt.
    /// </summary>
    int _players = 2;
    int _cards = 1;
    Button _buttonAddPlayer;
    Button _buttonSubPlayer;
    Button _closeSettings;
    Text _textPlayerCount;
    ScrollRect _scrollPlayers;
    Transform _nameContainer;
    Button _buttonBack;
    GameObject _goLeaderBoard;
    Transform _rankContainer;
    ScrollRect _scrollRank;

	/// <summary>
	/// Every lookup uses a fixed child path, so renaming or moving any of these children makes
	/// FindChild return null and the next call on it throw.
	/// </summary>
	void Awake () {
        //initialization
        //find all elements
        _buttonAddPlayer = transform.FindChild("PlayersNumber").FindChild("Players").FindChild("Button_plus").GetComponent<Button>();
        _buttonSubPlayer = transform.FindChild("PlayersNumber").FindChild("Players").FindChild("Button_minus").GetComponent<Button>();
        _buttonsPlayerNames.Add(transform.FindChild("PlayersNumber").FindChild("ButtonPlayNormal").GetComponent<Button>());
        _buttonsPlayerNames.Add(transform.FindChild("PlayersNumber").FindChild("ButtonPlayElimination").GetComponent<Button>());
        buttonContinue = transform.FindChild("LeaderBoard").FindChild("ButtonsPanel").FindChild("ButtonContinue").GetComponent<Button>();
        _textPlayerCount = transform.FindChild("PlayersNumber").FindChild("Players").FindChild("Count").FindChild("Text").GetComponent<Text>();
        _scrollPlayers = transform.FindChild("Players").FindChild("Scroll View").GetComponent<ScrollRect>();
        _nameContainer = transform.FindChild("Players").FindChild("Scroll View").FindChild("Viewport").FindChild("Container").FindChild("Container");
        _buttonBack = transform.FindChild("Players").FindChild("ButtonBack").GetComponent<Button>();
        _goLeaderBoard = transform.FindChild("LeaderBoard").gameObject;
        _rankContainer = transform.FindChild("LeaderBoard").FindChild("SettingsContent").FindChild("Scroll View").FindChild("Viewport").FindChild("GameObject").FindChild("Container");
        _scrollRank = transform.FindChild("LeaderBoard").FindChild("SettingsContent").FindChild("Scroll View").GetComponent<ScrollRect>();
        goPause = transform.FindChild("PauseWindow").gameObject;
        goRateUs = transform.FindChild("RateUs").gameObject;
        goExit = transform.FindChild("PlayersNumber").FindChild("ButtonExit").gameObject;
        textObjective.Add(transform.FindChild("StartTip").FindChild("texttip").GetComponent<I18NText>());
        _closeSettings = transform.FindChild("Settings").FindChild("ButtonsPanel").FindChild("ButtonReturn").GetComponent<Button>();
        //add them to windows
        windows.Add(transform.FindChild("PlayersNumber").gameObject);
        // Each panel added to windows is closed by endGame and checked by anyWindowOpened; a panel
        // left out stays open after endGame and does not count as opened.
        windows.Add(transform.FindChild("Players").gameObject);
        windows.Add(transform.FindChild("LeaderBoard").gameObject);
        windows.Add(transform.FindChild("Settings").gameObject);
        windows.Add(transform.FindChild("TurnWindow").gameObject);
        windows.Add(transform.FindChild("Start").gameObject);
        windows.Add(transform.FindChild("Help").gameObject);
        // StartTip is kept in startTip and also registered as a window, so it counts for
        // anyWindowOpened and is closed by endGame.
        startTip = transform.FindChild("StartTip").gameObject;
        windows.Add(startTip);
        windows.Add(transform.FindChild("ExitWindow").gameObject);
        windows.Add(transform.FindChild("PauseWindow").gameObject);
        // hud is not added to windows, so endGame leaves it as it is and anyWindowOpened ignores
        // it.
        hud = transform.FindChild("HUD").gameObject;
	}

    /// <summary>
    /// Indicates if there is a window openned in the GUI
    /// </summary>
    public bool anyWindowOpened
    {
        get
        {
            // Returns true on the first active panel; when none is active it also clears
            // GameController.isPaused, so reading this property changes the pause state.
            foreach (GameObject window in windows)
            {
                if (window.activeSelf)
                    return true;
            }
            GameController.instance.isPaused = false;
            return false;
        }
    }

    /// <summary>
    /// This function is called when all players are out of the game
    /// </summary>
    public void endGame()
    {
        // Switches the music to the menu track before the screens change.
        SoundManager.PlayMusic(false);
        //close all windows
        foreach (GameObject window in windows)
        {
            window.SetActive(false);
        }
        //hide gems
        Board.instance.gameObject.SetActive(false);
        // Runs after all windows are closed so the rate-us panel it may activate is not closed
        // again; it only shows that panel while isPlaying is still true, and then clears
        // isPlaying.
        GameController.instance.displayRateWindow();
        // Reopens the player-count screen; if the rate-us panel was shown, it is open alongside it
        // with the exit button hidden.
        transform.FindChild("PlayersNumber").gameObject.SetActive(true);
        // Relabels the settings close button with a translation key and has its I18NText refresh
        // it; startGame sets it back to the return key.
        _closeSettings.GetComponentInChildren<Text>().text = "^text_menu";
        _closeSettings.GetComponentInChildren<I18NText>().updateTranslation(true);
        AdController.instance.requestAndShowInterstitial();
    }

    /// <summary>
    /// Number of players
    /// </summary>
    public int players
    {
        get{return _players;}
        // Private so only Start and the plus and minus listeners change the count; each change
        // rewrites the label and enables minus only above 2 players.
        private set
        {
            _players = value;
            _textPlayerCount.text = value.ToString();
            _buttonSubPlayer.interactable = _players > 2;
        }
    }

    /// <summary>
    /// Number of cards
    /// </summary>
    public int cards
    {
        get{return _cards;}
        set{ _cards = value;}
    }

    /// <summary>
    /// called when "play" is clicked
    /// </summary>
    void _clickPlayerNames()
    {
        //destroy extra fields
        for (int i = _players; i < _nameContainer.childCount; i++)
        {
            // Destroy is deferred to the end of the frame, so childCount and the child indices
            // used below still include these fields; with 5 fields and 3 players, children 3 and 4
            // are removed and 0 to 2 are reused.
            Destroy(_nameContainer.GetChild(i).gameObject);
        }
        //make a copy of the card list to suffle it when drawing new cards
        List<Card> tmp = new List<Card>();
        // Cards are drawn from this copy at random and removed, so it must hold at least players
        // times cards entries.
        for (int i = 0; i < GameController.instance.deck.cards.Length; i++)
        {
            tmp.Add(GameController.instance.deck.cards[i]);
        }
        //generate players
        GameController.instance.players = new Player[_players];
        // Adds a name field for each missing player, numbered from 1; with 1 existing field and 3
        // players, fields 2 and 3 are created.
        for (int i = _nameContainer.childCount; i < _players; i++)
        {
            NameField f = Instantiate(_prefabNameField).GetComponentInChildren<NameField>();
            f.transform.SetParent(_nameContainer, false);
            f.number = i + 1;
        }
        for (int i = 0; i < _players; i++)
        {
            NameField f = _nameContainer.GetChild(i).GetComponent<NameField>();
            //choose cards
            Card[] c = new Card[_cards];
            for (int j = 0; j < c.Length; j++)
            {
                // Random.Range with ints excludes its upper bound, so the index stays within tmp;
                // removing the card afterwards keeps it from being dealt twice, and isMatched is
                // reset because the Card objects come from the shared deck.
                c[j] = tmp[Random.Range(0, tmp.Count)];
                c[j].isMatched = false;
                tmp.Remove(c[j]);
            }
            // The player takes the typed name and the AI toggle of its field, and the field keeps
            // a reference back to that player.
            GameController.instance.players[i] = new Player
            {
                name = f.field.text,
                cards = c,
                isAI = f.aiToggle.isOn
            };
            //associate fields with each player
            f.player = GameController.instance.players[i];
        }
        //Make scroll point at the right place
        _scrollPlayers.normalizedPosition = Vector2.up;
    }

    /// <summary>
    /// players is assigned to itself to run its setter, which fills the count label and sets the
    /// minus button's state.
    /// </summary>
    void Start()
    {
        //initialize the player count display
        players = _players;
        cards = _cards;
        //setting up delegates
        _buttonAddPlayer.onClick.AddListener(
            () =>
            {
                if (players < _maxFreePlayers)
                {
                    players++;
                }
                // Re-evaluated after every click: with _maxFreePlayers 3, going from 2 to 3
                // players disables the plus button.
                _buttonAddPlayer.interactable = players < _maxFreePlayers;
            }
            );
        _buttonSubPlayer.onClick.AddListener(
            () =>
            {
                if (players > _minPlayers)
                {
                    players--;
                }
                // Any removal leaves room for one more player, so plus is re-enabled
                // unconditionally.
                _buttonAddPlayer.interactable = true;
            }
            );
        // Both play buttons run the same player setup.
        _buttonsPlayerNames[0].onClick.AddListener(_clickPlayerNames);
        _buttonsPlayerNames[1].onClick.AddListener(_clickPlayerNames);
        _buttonBack.onClick.AddListener(
            () =>
            {
            }
            );
    }
    /// <summary>
    /// Restores the settings close button to its return key, replacing the menu label set by
    /// endGame.
    /// </summary>
    public void startGame()
    {
        _closeSettings.GetComponentInChildren<Text>().text = "^button_return";
        _closeSettings.GetComponentInChildren<I18NText>().updateTranslation(true);
    }
    public void openRanking()
    {
        //destroy previous rank
        for (int i = 0; i < _rankContainer.childCount; i++)
        {
            // Clears the previous rows; Destroy is deferred, so the indices stay valid while
            // looping.
            Destroy(_rankContainer.GetChild(i).gameObject);
        }
        //rank players
        List<Player> tmpPlayers = GameController.instance.rankedPlayers;
        List<int> tmpRanks = GameController.instance.playerRanks;
        // Exchange sort ordering ranks ascending and swapping players in step so each keeps its
        // rank; ranks [3,1,2] become [1,2,3]. The lists are GameController's own, so they are
        // reordered in place.
        for (int i = 0; i < tmpRanks.Count; i++)
        {
            for (int j = i+1; j < tmpRanks.Count; j++)
            {
                if (tmpRanks[i] > tmpRanks[j])
                {
                    int t = tmpRanks[i];
                    tmpRanks[i] = tmpRanks[j];
                    tmpRanks[j] = t;
                    Player tp = tmpPlayers[i];
                    tmpPlayers[i] = tmpPlayers[j];
                    tmpPlayers[j] = tp;
                }                
            }
        }        
        // Pauses the game while the leaderboard is shown.
        GameController.instance.isPaused = true;
        //fill with names
        for (int i = 0; i < GameController.instance.rankedPlayers.Count; i++)
        {
            // One row per ranked player, reading playerRanks at the same index; child 1 of the row
            // shows the rank with a dot and child 2 the name.
            GameObject go = Instantiate(_rankPrefab);
            go.transform.SetParent(_rankContainer, false);
            go.transform.GetChild(1).GetComponent<Text>().text = tmpRanks[i] + ".";
            go.transform.GetChild(2).GetComponent<Text>().text = tmpPlayers[i].name;
        }
        _goLeaderBoard.SetActive(true);
        //reset scroll position
        _scrollRank.normalizedPosition = Vector2.up;
    }

    /// <summary>
    /// Selects the field in the event system and simulates a pointer click on it, so it starts
    /// editing as if tapped.
    /// </summary>
    public void clickInput(InputField field)
    {
        EventSystem.current.SetSelectedGameObject(field.gameObject, null);
        field.OnPointerClick(new PointerEventData(EventSystem.current));
    }
}
