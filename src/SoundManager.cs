/*
 * Plays named sound effects and crossfading music through one active SoundManager reached by
 * static methods. The first static call, or Start, runs _init, which picks one manager as the
 * instance, merges the named clips and clip packs of every SoundManager in the scene into one
 * dictionary, creates the sfx sources and restores the sound and music settings from PlayerPrefs.
 * Music switches by moving the current source to _lastSource and resetting _time, after which
 * Update fades the old source out and the new one in over lerpLength. In game mode Update also
 * switches to a fresh track shortly before the current clip ends.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Serializable name, clip and volume triple that _init registers under its name.
/// </summary>
[System.Serializable]
public struct NamedClip : INamedClip
{
    [SerializeField]
    string _name;
    [SerializeField]
    AudioClip _clip;
    [SerializeField]
    float _volume;
    //Contract
    public string name
    {
        get
        {
            return _name;
        }
        set
        {
            _name = value;
        }
    }

    public AudioClip clip
    {
        get
        {
            return _clip;
        }
        set
        {
            _clip = value;
        }
    }

    public float volume
    {
        get
        {
            return _volume;
        }
        set
        {
            _volume = value;
        }
    }
}

[System.Serializable]
public struct NamedClipPack : INamedClip
{
    [SerializeField]
    string _name;
    public AudioClip[] clips;
    [SerializeField]
    float _volume;

    //contract
    public string name
    {
        get
        {
            return _name;
        }
        set
        {
            _name = value;
        }
    }

    /// <summary>
    /// Picks a random clip on every read; Random.Range with ints excludes its upper bound, so any
    /// index is valid, but clips needs at least one entry.
    /// </summary>
    public AudioClip clip
    {
        get{ return clips[Random.Range(0,clips.Length)];}
    }

    public float volume
    {
        get
        {
            return _volume;
        }
        set
        {
            _volume = value;
        }
    }
    
    
}

public class SoundManager : MonoBehaviour {

    static SoundManager _instance;
    static Dictionary<string, INamedClip> _sounds;
    //generic sources
    public AudioSource sfxSource;
    public AudioSource menuSource;
    public AudioSource croudSource;
    //sources used for game musics
    public AudioSource[] gameSources;
    /// <summary>
    /// Transition length between two music (seconds)
    /// </summary>
    public float lerpLength;
    //music volume
    public float musicVol;
    //sounds list
    public NamedClip[] clips;
    //collections of sounds
    public NamedClipPack[] clipPacks;
    //timer
    float _time;

    /// <summary>
    /// True while game music is selected; it turns on automatic track changes in Update and lets
    /// the crowd loop play.
    /// </summary>
    bool _autoChange;
    //two variables for the transition between music tracks
    AudioSource _lastSource;
    /// <summary>
    /// _lastSource fades out while _currentSource fades in; _time counts seconds since the last
    /// switch.
    /// </summary>
    AudioSource _currentSource;
    //since we are using playOneShoot to play the sfx, we gotta have multiple instances of audio source to use, otherwise, there are cutouts
    int _nextSfx;
    /// <summary>
    /// number of simultaenous sfx
    /// </summary>
    public int SfxLimit = 3;
    /// <summary>
    /// Sources for the sfx
    /// </summary>
    List<AudioSource> _sfxSources = new List<AudioSource>();

    //getters & setters
    static bool _MusicOn = true;
    static bool _SoundsOn = true;
    /// <summary>
    /// Stored in a static field and persisted to PlayerPrefs; turning it on resumes the current
    /// music, and turning it off stops both music sources.
    /// </summary>
    public bool MusicOn
    {
        get{return _MusicOn;}
        set 
        {
            _MusicOn = value;
            PlayerPrefs.SetInt("gameMusic",value ? 1 : 0);
            if (value)
                PlayMusic();
            else
                StopMusic();
        }
    }
    /// <summary>
    /// The crowd loop restarts only when sounds are turned on during game music; in every other
    /// case it stops.
    /// </summary>
    public bool SoundsOn
    {
        get { return _SoundsOn;}
        set 
        {

            if (_instance.croudSource)
            {
                if (value && _autoChange)
                    _instance.croudSource.Play();
                else
                    _instance.croudSource.Stop();
            }
            _SoundsOn = value;
            PlayerPrefs.SetInt("gameSounds",value ? 1 : 0);
        }
    }

    //for editor
    public void play(string s)
    {
        Play(s);
    }
    public void playMusic(bool b)
    {
        PlayMusic(b);
    }
    public void playMusic()
    {
        PlayMusic();
    }
    public void stopMusic()
    {
        StopMusic();
    }
    /// <summary>
    /// Runs _init unless a static call has already made this object the instance.
    /// </summary>
    void Start()
    {
        if (_instance != this)
            _init();
    }

    /// <summary>
    /// The crowd plays only while game music is selected and GameController reports a game in
    /// progress.
    /// </summary>
    public static void UpdateCroud()
    {
        SoundManager i = _instance;
        if (i && i.croudSource)
        {
            if (i._autoChange && GameController.instance.isPlaying)
                i.croudSource.Play();
            else
                i.croudSource.Stop();
        }
    }

    /// <summary>
    /// Changes the music being played
    /// </summary>
    /// <param name="game"></param>
    public static void PlayMusic(bool game)
    {
        if (_sounds == null)
            _init();
        if (!_MusicOn)
            return;
        //kill the music before
        if (_instance._lastSource)
            _instance._lastSource.enabled = false;
        // The previous _lastSource was disabled just above, so only the outgoing and incoming
        // sources take part in the crossfade.
        _instance._lastSource = _instance._currentSource;
        _instance._autoChange = game;
        if (game)
        {
            if (_SoundsOn)
                _instance.croudSource.Play();
            AudioSource tmp;
            // Rerolls until a different source comes up, unless only one exists; with three
            // sources and the second one current, the result is the first or the third.
            do
            {
                tmp = _instance.gameSources[Random.Range(0,_instance.gameSources.Length)];
            } while (_instance.gameSources.Length > 1 && _instance._currentSource == tmp); //be sure to change track
            _instance._currentSource = tmp;
        }
        else
            _instance._currentSource = _instance.menuSource;
        if (_instance._currentSource)
            _instance._currentSource.enabled = true;
        // Resetting _time starts the fade in Update.
        _instance._time = 0;
    }

    /// <summary>
    /// Starts _current source, useful when unpausing the game
    /// </summary>
    public static void PlayMusic()
    {
        // Resumes rather than switches: the current source is played again without touching the
        // fade timer.
        if (_sounds == null)
            _init();
        if (!_MusicOn)
            return;
        if (_instance._currentSource)
            _instance._currentSource.Play();
        if (_instance.croudSource && _instance._autoChange)
            _instance.croudSource.Play();
    }

    public void Update()
    {
        _time += Time.deltaTime;
        if (_lastSource)
        {
            // Linear crossfade: with lerpLength 2, musicVol 0.8 and _time 0.5, the old source is
            // at 0.6 and the new one at 0.2; once _time reaches lerpLength the old source is
            // disabled.
            if (_time < lerpLength)
                _lastSource.volume = (1-_time/lerpLength) * musicVol;
            else
                _lastSource.enabled = false;
        }
        if (_currentSource)
        {
            if (_autoChange)
            {
                // In game mode the next track is chosen once less than lerpLength is left in the
                // clip, so the fade overlaps its end; with a 120 s clip and lerpLength 2 this
                // happens after 118 s.
                if (_time < lerpLength)
                    _currentSource.volume = _time/lerpLength * musicVol;
                else if (_time+lerpLength > _currentSource.clip.length)
                    playMusic(true);
                else
                    _currentSource.volume = musicVol;
            }
            else
            {
                if (_time < lerpLength)
                    _currentSource.volume = _time/lerpLength * musicVol;
                else
                    _currentSource.volume = musicVol;
            }
        }
    }

    /// <summary>
    /// pause current playing musics
    /// </summary>
    public static void StopMusic()
    {
        if (_sounds == null)
            _init();
        if (_instance._currentSource)
            _instance._currentSource.Stop();
        if (_instance._lastSource)
            _instance._lastSource.Stop();
    }

    /// <summary>
    /// Play sfx
    /// </summary>
    /// <param name="s"></param>
    public static void Play(string s)
    {
        if (_sounds == null)
            _init();
        if (!_SoundsOn)
            return;
        if (_sounds.ContainsKey(s))
        {
            INamedClip namedSound = _sounds[s];
            _instance._sfxSources[_instance._nextSfx].clip = namedSound.clip;
            //Reading from struct each time is not optimized but i did not find a better way
            _instance._sfxSources[_instance._nextSfx].volume = namedSound.volume;
            _instance._sfxSources[_instance._nextSfx].Stop();
            _instance._sfxSources[_instance._nextSfx].Play();
            // Sources are used round robin, so up to SfxLimit effects overlap; with 3 sources the
            // indices go 0, 1, 2, 0, and a fourth effect stops the one playing on source 0.
            if ((++_instance._nextSfx) == _instance._sfxSources.Count)
                _instance._nextSfx = 0;
        }
        else
            Debug.LogWarning("Clip " + s + " not found");
    }

    /// <summary>
    /// The instance is the first SoundManager found, while the clips come from all of them.
    /// </summary>
    static void _init()
    {
        _instance = GameObject.FindObjectOfType<SoundManager>();
        _sounds = new Dictionary<string, INamedClip>();
        SoundManager[] managers = GameObject.FindObjectsOfType<SoundManager>();
        for (int j = 0 ; j < managers.Length; j++)
        {
            NamedClip[] namedClips = managers[j].clips;
            NamedClipPack[] namedClipPacks = managers[j].clipPacks;
            for (int i = 0; i < namedClips.Length; i++)
            {
                // On a duplicate name the first registration is kept and later ones are only
                // logged; each manager's clips are checked before its packs.
                if (!_sounds.ContainsKey(namedClips[i].name))
                    _sounds.Add(namedClips[i].name,namedClips[i]);
                else
                    Debug.LogWarning("Clip name \"" + namedClips[i].name + "\" is used");
            }
            for (int i = 0; i < namedClipPacks.Length; i++)
            {
                // so people won't have to refill musicmanager everytime
                if (!_sounds.ContainsKey(namedClipPacks[i].name))
                    _sounds.Add(namedClipPacks[i].name, namedClipPacks[i]);
                else
                    Debug.LogWarning("Clip name \"" + namedClipPacks[i].name + "\" is used");

            }
        }
        // Selects the menu music before the saved settings are read; the MusicOn assignment below
        // then resumes or stops it.
        PlayMusic(false);
        for (int i = 0; i < _instance.SfxLimit; i++)
        {
            _instance._sfxSources.Add(_instance.gameObject.AddComponent<AudioSource>());
        }
        //retrieve sounds options
        _instance.SoundsOn = PlayerPrefs.GetInt("gameSounds",1) != 0;
        // Assigning through the properties applies and re-saves each stored setting; a missing key
        // counts as on.
        _instance.MusicOn = PlayerPrefs.GetInt("gameMusic",1) != 0;
    }
}
