/*
 * Holds the game's audio clips behind a lazily created shared instance. InitializeIfNeeded loads
 * them from Resources folders, and the properties and two lookup methods hand them out. Until
 * InitializeIfNeeded runs, every clip field is null, so callers receive null clips.
 */
using UnityEngine;

public class ResourcesContainer
{
    /// <summary>
    /// Created by the first read of Instance, without locking.
    /// </summary>
    private static ResourcesContainer _instance;

    /// <summary>
    /// One clip per digit, returned by the NumberN properties or by GetNumberAudioClip.
    /// </summary>
    private AudioClip _number1;
    private AudioClip _number2;
    private AudioClip _number3;
    private AudioClip _number4;
    private AudioClip _number5;
    private AudioClip _number6;
    private AudioClip _number7;
    private AudioClip _number8;
    private AudioClip _number9;

    /// <summary>
    /// Select1 to Select9 have no property and are reached only through GetSelectSoundClip; Select0
    /// has both.
    /// </summary>
    private AudioClip _select9;
    private AudioClip _select8;
    private AudioClip _select7;
    private AudioClip _select6;
    private AudioClip _select5;
    private AudioClip _select4;
    private AudioClip _select3;
    private AudioClip _select2;
    private AudioClip _select1;
    private AudioClip _select0;
    /// <summary>
    /// Generic selection clip, separate from the numbered selection clips.
    /// </summary>
    private AudioClip _select;

    /// <summary>
    /// Short effects for winning and losing.
    /// </summary>
    private AudioClip _victorySound;
    private AudioClip _lossSound;

    /// <summary>
    /// Longer tracks, loaded from the Musics folder instead of Sounds.
    /// </summary>
    private AudioClip _music1;
    private AudioClip _victoryMusic;

    /// <summary>
    /// Read by InitializeIfNeeded; while it is false, the loading block runs.
    /// </summary>
    private bool _isInitialized;

    public ResourcesContainer()
    {
    }

    /// <summary>
    /// Creating the shared instance loads no clips; InitializeIfNeeded must be called for that.
    /// </summary>
    public static ResourcesContainer Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new ResourcesContainer();
            }
            return _instance;
        }
    }

    /// <summary>
    /// Each property returns the cached clip as is, which is null if it was not loaded.
    /// </summary>
    public AudioClip Number1
    {
        get
        {
            return _number1;
        }
    }
    public AudioClip Number2
    {
        get
        {
            return _number2;
        }
    }
    public AudioClip Number3
    {
        get
        {
            return _number3;
        }
    }
    public AudioClip Number4
    {
        get
        {
            return _number4;
        }
    }
    public AudioClip Number5
    {
        get
        {
            return _number5;
        }
    }
    public AudioClip Number6
    {
        get
        {
            return _number6;
        }
    }
    public AudioClip Number7
    {
        get
        {
            return _number7;
        }
    }
    public AudioClip Number8
    {
        get
        {
            return _number8;
        }
    }
    public AudioClip Number9
    {
        get
        {
            return _number9;
        }
    }
    public AudioClip Select0
    {
        get
        {
            return _select0;
        }
    }
    public AudioClip Select
    {
        get
        {
            return _select;
        }
    }
    public AudioClip VictorySound
    {
        get
        {
            return _victorySound;
        }
    }
    public AudioClip LossSound
    {
        get
        {
            return _lossSound;
        }
    }
    public AudioClip Music1
    {
        get
        {
            return _music1;
        }
    }
    public AudioClip VictoryMusic
    {
        get
        {
            return _victoryMusic;
        }
    }

    /// <summary>
    /// Resources.Load looks each path up relative to a Resources folder and returns null when no
    /// AudioClip is found, so a missing asset leaves its field null without an error.
    /// </summary>
    public void InitializeIfNeeded()
    {
        if (!_isInitialized)
        {
            // Digit clips sit at paths named after the number they are played for, 1 to 9.
            _number1 = Resources.Load<AudioClip>("Sounds/1");
            _number2 = Resources.Load<AudioClip>("Sounds/2");
            _number3 = Resources.Load<AudioClip>("Sounds/3");
            _number4 = Resources.Load<AudioClip>("Sounds/4");
            _number5 = Resources.Load<AudioClip>("Sounds/5");
            _number6 = Resources.Load<AudioClip>("Sounds/6");
            _number7 = Resources.Load<AudioClip>("Sounds/7");
            _number8 = Resources.Load<AudioClip>("Sounds/8");
            _number9 = Resources.Load<AudioClip>("Sounds/9");
            // The generic selection clip comes from "Sounds/bouton".
            _select = Resources.Load<AudioClip>("Sounds/bouton");

             // Selection clips follow "Sounds/select" plus a digit from 0 to 9.
             _select0 = Resources.Load<AudioClip>("Sounds/select0");
             _select1 = Resources.Load<AudioClip>("Sounds/select1");
             _select2 = Resources.Load<AudioClip>("Sounds/select2");
             _select3 = Resources.Load<AudioClip>("Sounds/select3");
             _select4 = Resources.Load<AudioClip>("Sounds/select4");
             _select5 = Resources.Load<AudioClip>("Sounds/select5");
             _select6 = Resources.Load<AudioClip>("Sounds/select6");
             _select7 = Resources.Load<AudioClip>("Sounds/select7");
             _select8 = Resources.Load<AudioClip>("Sounds/select8");
             _select9 = Resources.Load<AudioClip>("Sounds/select9");

            _victorySound = Resources.Load<AudioClip>("Sounds/victorySound");
            _lossSound = Resources.Load<AudioClip>("Sounds/lossSound");

            // Music paths point to the Musics folder, not Sounds.
            _music1 = Resources.Load<AudioClip>("Musics/music");
            _victoryMusic = Resources.Load<AudioClip>("Musics/victoryMusic");
        }
    }

    /// <summary>
    /// Maps 1-9 to their clips; 0, negatives and anything above 9 return null, so callers must
    /// handle a missing clip.
    /// </summary>
    internal AudioClip GetNumberAudioClip(int number)
    {
        switch (number)
        {
            case 1:
                return _number1;
            case 2:
                return _number2;
            case 3:
                return _number3;
            case 4:
                return _number4;
            case 5:
                return _number5;
            case 6:
                return _number6;
            case 7:
                return _number7;
            case 8:
                return _number8;
            case 9:
                return _number9;
            default:
                return null;
        }
    }
    /// <summary>
    /// Works like GetNumberAudioClip but over 0-9, so 0 gives the same clip as Select0 and 10 gives
    /// null.
    /// </summary>
    internal AudioClip GetSelectSoundClip(int number)
    {
        switch (number)
        {
            case 0:
                return _select0;
            case 1:
                return _select1;
            case 2:
                return _select2;
            case 3:
                return _select3;
            case 4:
                return _select4;
            case 5:
                return _select5;
            case 6:
                return _select6;
            case 7:
                return _select7;
            case 8:
                return _select8;
            case 9:
                return _select9;
            default:
                return null;
        }
    }
}
