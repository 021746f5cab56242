using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

/// <summary>
/// Game manager et global scripting component.
/// This is the closest thing to being an agnostic singleton,
/// where all cool things link together and needed elements
/// are linked on startup.
/// </summary>
public class GameController : MonoBehaviour {

    /// <summary>
    /// Singleton instance
    /// </summary>
	public static GameController instance;
    
    /// <summary>
    /// card deck
    /// </summary>
    public Deck deck;
    /// <summary>
    /// GUI Manager
    /// </summary>
    public GUIManager gui;
    //as it sound, true whether if the game is being played, but what is the difference between those two?
    //first one is for handling sound, and will return false if the game is not playing (between rounds e.g.)
    //second one is for handling game pause, so sound will still be running
    //this is potentially source of bugs
    bool _isPlaying;
    /// <summary>
    /// true if the elimination mode is on
    /// </summary>
    bool _isElimination;

    /// <summary>
    /// Players in the actual game
    /// </summary>
    public Player[] players = new Player[1] {new Player()};
    /// <summary>
    /// Players ranked (incomplete)
    /// </summary>
    [HideInInspector]
    public List<Player> rankedPlayers = new List<Player>();
    /// <summary>
    /// Ranks of the ranked players
    /// </summary>
    public List<int> playerRanks = new List<int>();

    /// <summary>
    /// Delegate
    /// </summary>
    public delegate void UnlockChanged(bool val);
    /// <summary>
    /// premium unlock changed event
    /// </summary>
    public static event UnlockChanged onUnlockChanged;

    /// <summary>
    /// Chances of seeing "please rate us" window
    /// </summary>
    [Range(0, 1)]
    public float rateWindowFreq = 0.1f;

    /// <summary>
    /// Initial setup
    /// </summary>
    void Awake ()
    {
        // If the _instance is set, self destruct, for singleton reasons;
        // If not, initialize stuff
        if (instance)
            // Assuming this object is in the root of the prefab, it'll
            // destroy itself with all it's components.
            Destroy(gameObject); 
        else
        {
            // Some nice initialization
            Screen.sleepTimeout = SleepTimeout.NeverSleep;
            DontDestroyOnLoad(gameObject);
            instance = this;
            //notify listeners of the stored premium state
            isPremium = isPremium;
            //set 60fps
            Application.targetFrameRate = 60;
            //intialiaze AdMob stuff
            AdController.instance.requestInterstitial();
        }
    }

    /// <summary>
    /// Indicates if the game is playing or not
    /// </summary>
    public bool isPlaying
    {
        get
        {
            return _isPlaying;
        }
        set
        {
            _isPlaying = value;
            SoundManager.UpdateCroud();
        }
    }

    /// <summary>
    /// is the game paused
    /// </summary>
    public bool isPaused
    {
        get;set;
    }

    /// <summary>
    /// is anything not accessible because of a press event in the GUI (it is not systemic)
    /// </summary>
    public bool isPressed
    {
        get;set;
    }

    /// <summary>
    /// Indicates if the elimination mode is on or not, with side effects
    /// </summary>
    public bool isElimination
    {
        get{return _isElimination;}
        set
        {
            _isElimination = value;
            //change all texts refering to a mode
            foreach (I18NText t in gui.textObjective)
            {
                t.GetComponent<Text>().text = value ?  "^tip_objective_elimination" : "^tip_objective_normal";
                t.updateTranslation(true);
            }
            foreach (I18NText t in gui.textMode)
            {
                t.GetComponent<Text>().text = value ? "^text_mode_elimination" : "^text_mode_standard";
                t.updateTranslation(true);
            }        
        }
    }

    /// <summary>
    /// mark as rated
    /// </summary>
    public void rate()
    {
        PlayerPrefs.SetInt("isRated",1);
        //open play store
        Application.OpenURL("market://details?id=" + Application.bundleIdentifier);
    }

    /// <summary>
    /// open play store for premium
    /// </summary>
    public void getFullGame()
    {
        Application.OpenURL("market://details?id=com.honetigames.molusgemsparty");
    }

    /// <summary>
    /// unlock premium on start
    /// </summary>
    void Start()
    {
        isPremium = true;
    }

    /// <summary>
    /// when player is starting a game
    /// </summary>
    public void startGame()
    {
        //request ad
        AdController.instance.requestAndShowInterstitial();
    }

    /// <summary>
    /// close the game
    /// </summary>
    public void quit()
    {
        Debug.Log("closing");
        Application.Quit();
    }

    /// <summary>
    /// premium flag
    /// </summary>
    public bool isPremium
    {
        get
        {
            return PlayerPrefs.GetInt("isPremium", 1) == 1;
        }
        set
        {
            PlayerPrefs.SetInt("isPremium",value ? 1 : 0);
            if (onUnlockChanged != null)
                onUnlockChanged(value);
        }
    }

    /// <summary>
    /// mark as not rated
    /// </summary>
    public void resetRate()
    {
        PlayerPrefs.SetInt("isRated",0);
    }

    /// <summary>
    /// Called when a game is ended, may show the rate window
    /// </summary>
    public void displayRateWindow()
    {
        if (isPlaying && (PlayerPrefs.GetInt("isRated",0) != 1) && (Random.Range(0f, 1f) < rateWindowFreq))
        {
            gui.goRateUs.SetActive(true);
            gui.goExit.SetActive(false);
        }
        isPlaying = false;
    }

    public bool isTipped
    {
        get{return PlayerPrefs.GetInt("moves",1) == 1;}
        set
        {
            PlayerPrefs.SetInt("moves",value ? 1 : 0);
            if (Board.instance)
                Board.instance.setTipsActive(value);
        }
    }
    public bool useTimer
    {
        get{return PlayerPrefs.GetInt("timer",0) == 1;}
        set
        {
            PlayerPrefs.SetInt("timer",value ? 1 : 0);
            if (Board.instance)
            {
                Board.instance.setTipsActive(value);
                if (Board.instance.timeBar)
                    Board.instance.timeBar.gameObject.SetActive(value);
            }
        }
    }

    public void revertScreen()
    {
        if (Screen.orientation == ScreenOrientation.Portrait)
        {
            Screen.orientation = ScreenOrientation.PortraitUpsideDown;
        }
        else
        {
            Screen.orientation = ScreenOrientation.Portrait;
        }
    }

    public bool isObjective
    {
        get { return PlayerPrefs.GetInt("objective",1) == 1; }
        set
        {
            PlayerPrefs.SetInt("objective", value ? 1 : 0);
            if (Board.instance)
                Board.instance.setTipsActive(value);
        }
    }
}
