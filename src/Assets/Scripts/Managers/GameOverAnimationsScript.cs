/*
 * Plays the game-over counters: the final time and then the credits won roll up digit by digit,
 * starting from the rightmost digit. Each digit steps 0, 1, 2… until it reaches its target. Start
 * builds the digit image lists, reads the targets through GetDigits and opens the time panel.
 * Update then moves one cursor per phase, and both phases share _currentGoalNumber and
 * _elapsedTime. When the fifth time digit is done, unranked games go on to the credit panel while
 * ranked games only show the leaderboard button.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class GameOverAnimationsScript : MonoBehaviour
{
    [SerializeField]
    public Image TimeMin0, TimeMin1, TimeMin2,
        TimeLimit1,
        TimeSec1, TimeSec2,
        Credit1000, Credit0100, Credit0010, Credit0001; //déclaré dans l'ordre où il s'affiche à l'écran

    [SerializeField]
    public Text TimeMalusText, CreditBonus1Text, CreditBonus2Text, CreditBonus3Text;

    [SerializeField]
    public Texture2D NumbersSpriteSheet;

    [SerializeField]
    public GameObject TimePanel, RewardPanel, ShowLeaderboardButton;

    /// <summary>
    /// Digit sprites loaded in Start; the sprite at index n is used as the picture of digit n, so
    /// at least ten are needed.
    /// </summary>
    Sprite[] _numberSprites;

    float _elapsedTime = 0f;
    int _nextTimeDigit = 0;
    int _nextCreditDigit = 0;
    float _nextDigitElapsedTime = 0;
    /// <summary>
    /// Target value of the digit being rolled; StartTimeDigit or StartRewardDigit sets it and
    /// Update compares against it.
    /// </summary>
    int _currentGoalNumber;

    /// <summary>
    /// Index 0 is the rightmost digit (seconds units), so _nextTimeDigit walks right to left,
    /// matching the cases in StartTimeDigit.
    /// </summary>
    List<Image> _timeImages;
    List<ColorAnimator> _timeColors;
    List<int> _timeCurrentNumbers;
    int _timeDigitMin0, _timeDigitMin1, _timeDigitMin2, _timeDigitSec1, _timeDigitSec2;

    /// <summary>
    /// Index 0 is the units place, so the credit roll also runs right to left, matching
    /// StartRewardDigit.
    /// </summary>
    List<Image> _creditImages;
    List<ColorAnimator> _creditColors;
    // 0 = 0001,  1 = 0010, 2 = 0100, 3 = 1000
    List<int> _creditCurrentNumbers;
    int _creditDigit1000, _creditDigit0100, _creditDigit0010, _creditDigit0001;

    void Start()
    {
        _numberSprites = Resources.LoadAll<Sprite>("Sprites/chiffres");

        _timeImages = new List<Image>();
        _timeImages.Add(TimeSec2);
        _timeImages.Add(TimeSec1);
        _timeImages.Add(TimeMin2);
        _timeImages.Add(TimeMin1);
        _timeImages.Add(TimeMin0);
        _timeColors = new List<ColorAnimator>();
        _timeCurrentNumbers = new List<int>();
        foreach (Image timeImage in _timeImages)
        {
            // Every digit starts at 0, so a roll always counts up from zero, and a digit whose
            // target is 0 finishes on its first check.
            int startNumber = 0;
            _timeCurrentNumbers.Add(startNumber);
            timeImage.sprite = _numberSprites[startNumber];
            timeImage.color = CellAnimationObjects.GetNumberColor(startNumber, 1f);
            _timeColors.Add(new ColorAnimator(1f));
        }

        _creditImages = new List<Image>();
        _creditImages.Add(Credit0001);
        _creditImages.Add(Credit0010);
        _creditImages.Add(Credit0100);
        _creditImages.Add(Credit1000);
        _creditColors = new List<ColorAnimator>();
        _creditCurrentNumbers = new List<int>();
        foreach (Image creditImage in _creditImages)
        {
            int startNumber = 0;
            _creditCurrentNumbers.Add(startNumber);
            creditImage.sprite = _numberSprites[startNumber];
            creditImage.color = CellAnimationObjects.GetNumberColor(startNumber, 1f);
            _creditColors.Add(new ColorAnimator(1f));
        }

        // GetDigits must run first, because StartTimeAnimation hides minute images according to
        // those digits and sets the first goal.
        GetDigits();
        StartTimeAnimation();
    }

    void GetDigits()
    {
        // remplit les digits (individuels) à show

        float min, sec;
        // In Time Attack the shown time is the level value itself: its integer part as minutes and
        // its first two decimals as seconds, e.g. 2.5 gives min 2 and sec (int)(250) % 100 = 50.
        // The extra time label is hidden in this mode.
        if (ApplicationModel.Mode == Mode.TimeAttack)
        {
            float timeAttackLevel = ApplicationModel.TimeAttackLevel;
            min = (int)timeAttackLevel;
            sec = (int)(timeAttackLevel * 100) % 100;
            TimeLimit1.gameObject.SetActive(false);
        }
        else
        {
            // Other modes split the timer value into minutes and seconds, e.g. 187.4 gives min 3
            // and sec 7.
            float currentFullTime = ApplicationModel.Timer.GetCurrentTimeToDisplay();
            min = (int)(currentFullTime / 60);
            sec = (int)(currentFullTime % 60);
        }
        // Minutes are split into hundreds, tens and units, so 3 minutes give 0, 0, 3.
        _timeDigitMin0 = (int)(min % 1000) / 100;
        _timeDigitMin1 = (int)(min % 100) / 10;
        _timeDigitMin2 = (int)(min % 10);
        _timeDigitSec1 = (int)sec / 10;
        _timeDigitSec2 = (int)(sec % 10);

        int credits = CreditManager.Instance.LastWonCredits;
        // Credits are split into four places, e.g. 305 gives 0, 3, 0, 5.
        _creditDigit1000 = credits / 1000;
        _creditDigit0100 = (credits % 1000) / 100;
        _creditDigit0010 = (credits % 100) / 10;
        _creditDigit0001 = credits % 10;
    }

    void Update()
    {
        // _elapsedTime is the tick timer of the digit roll and is reset after each step.
        _elapsedTime += Time.deltaTime;
        _nextDigitElapsedTime += Time.deltaTime;

        // Time phase while the cursor is on digits 0 to 4; once it passes 4, every later frame
        // runs the credit phase.
        if(_nextTimeDigit <= 4)
        {
            if(_nextTimeDigit < _timeImages.Count)
            {
                // The goal is checked before ticking, so a digit already at its target is passed
                // over with no step. Example for 3:07: digit 0 ticks 0→7 at one step per 0.05 s,
                // digit 1 is already 0, and digit 2 ticks to 3.
                if (_timeCurrentNumbers[_nextTimeDigit] == _currentGoalNumber)
                {
                    StartNextTimeDigit();
                    if (_nextTimeDigit > 4)
                    {
                        // Unranked games go on to the credit roll; ranked games stop here and show
                        // the leaderboard button.
                        if (ApplicationModel.RankedMode == RankedMode.None)
                            StartRewardAnimation();
                        else
                            ShowLeaderboardButton.SetActive(true);
                    }
                }
                else if (_elapsedTime > 0.05)
                {
                    ChangeTimeNumber(_nextTimeDigit );
                    _elapsedTime = 0;
                }
                
            }
            // The colour animator of every time image advances each frame, not only the rolling
            // one, so fades started earlier run to their end.
            for(int i=0; i < _timeColors.Count; i++)
            {
                _timeColors[i].Update(Time.deltaTime, _timeImages[i]);
            }
        }
        else
        {
            if (_nextCreditDigit < _creditImages.Count)
            {
                // Credits roll more slowly, one step per 0.1 s, starting from the units digit.
                if (_creditCurrentNumbers[_nextCreditDigit] == _currentGoalNumber)
                {
                    StartNextRewardDigit();
                }
                else if (_elapsedTime > 0.1)
                {
                    ChangeCreditNumber(_nextCreditDigit);
                    _elapsedTime = 0;
                }
            }
            for (int i = 0; i < _creditColors.Count; i++)
            {
                _creditColors[i].Update(Time.deltaTime, _creditImages[i]);
            }
        }
    }

    void StartTimeAnimation()
    {
        // Leading zero minute digits are hidden while the units minute digit stays visible, so 3
        // minutes show as 3 and not 003.
        if (_timeDigitMin0 <= 0)
        {
            TimeMin0.gameObject.SetActive(false);
        }

        if(_timeDigitMin0 <= 0 && _timeDigitMin1 <= 0)
        {
            TimeMin1.gameObject.SetActive(false);
        }

        if (ApplicationModel.Mode == Mode.Creation)
        {
            // Creation mode shows the error count times the per-error time malus.
            TimeMalusText.text = ApplicationModel.CreationNbErrors + " x " + ApplicationModel.CreationErrorTimeMalus;

            if (!string.IsNullOrEmpty(TimeMalusText.text))
            {
                TimeMalusText.gameObject.SetActive(true);
            }
        }


        // The panel opens and the first goal is set here; the rolling itself happens in Update.
        TimePanel.SetActive(true);
        StartTimeDigit();
    }

    /// <summary>
    /// Moving to index 5 matches no case in StartTimeDigit, so _currentGoalNumber stays unchanged
    /// and Update's index checks end the time phase.
    /// </summary>
    void StartNextTimeDigit()
    {
        _nextTimeDigit++;
        _nextDigitElapsedTime = 0f;
        StartTimeDigit();
    }

    void StartTimeDigit()
    {
        switch (_nextTimeDigit)
        {
            case 4:
                _currentGoalNumber = _timeDigitMin0;
                break;
            case 3:
                _currentGoalNumber = _timeDigitMin1;
                break;
            case 2:
                _currentGoalNumber = _timeDigitMin2;
                break;
            case 1:
                _currentGoalNumber = _timeDigitSec1;
                break;
            case 0:
                _currentGoalNumber = _timeDigitSec2;
                break;
        }
    }

    void StartRewardAnimation()
    {
        // Each bonus line is shown only when its string is non-empty.
        CreditBonus1Text.text = CreditManager.Instance.LastWonCreditsContainer.Bonus1String;
        if (!string.IsNullOrEmpty(CreditBonus1Text.text))
        {
            CreditBonus1Text.gameObject.SetActive(true);
        }
        CreditBonus2Text.text = CreditManager.Instance.LastWonCreditsContainer.Bonus2String;
        if (!string.IsNullOrEmpty(CreditBonus2Text.text))
        {
            CreditBonus2Text.gameObject.SetActive(true);
        }
        CreditBonus3Text.text = CreditManager.Instance.LastWonCreditsContainer.Bonus3String;
        if (!string.IsNullOrEmpty(CreditBonus3Text.text))
        {
            CreditBonus3Text.gameObject.SetActive(true);
        }

        RewardPanel.SetActive(true);
        StartRewardDigit();
    }

    void StartNextRewardDigit()
    {
        _nextCreditDigit++;
        _nextDigitElapsedTime = 0f;
        StartRewardDigit();
    }

    /// <summary>
    /// Each credit image is activated when its roll starts. The units digit always shows; a higher
    /// place shows only if it or a place above it is nonzero, so 305 shows three digits and the
    /// thousands image stays hidden.
    /// </summary>
    void StartRewardDigit()
    {
        switch (_nextCreditDigit)
        {
            case 0:
                _currentGoalNumber = _creditDigit0001;
                Credit0001.gameObject.SetActive(true);
                break;
            case 1:
                _currentGoalNumber = _creditDigit0010;
                if (_creditDigit0010 > 0 || _creditDigit0100 > 0 || _creditDigit1000 > 0)
                {
                    Credit0010.gameObject.SetActive(true);
                }
                break;
            case 2:
                _currentGoalNumber = _creditDigit0100;
                if (_creditDigit0100 > 0 || _creditDigit1000 > 0)
                {
                    Credit0100.gameObject.SetActive(true);
                }
                break;
            case 3:
                _currentGoalNumber = _creditDigit1000;
                if (_creditDigit1000 > 0)
                {
                    Credit1000.gameObject.SetActive(true);
                }
                break;
        }
    }

    void ChangeTimeNumber(int indexChange)
    {
        // Steps the digit by one, wrapping 9 to 0, swaps its sprite and starts a colour fade from
        // the image's current colour toward the colour of the new digit.
        _timeCurrentNumbers[indexChange] = (_timeCurrentNumbers[indexChange] + 1) % 10;
        _timeImages[indexChange].sprite = _numberSprites[_timeCurrentNumbers[indexChange]];
        _timeColors[indexChange].StartGoingNextColor(CellAnimationObjects.GetNumberColor(_timeCurrentNumbers[indexChange], 1f), _timeImages[indexChange].color, 5f);
    }

    void ChangeCreditNumber(int indexChange)
    {
        // Same stepping as ChangeTimeNumber, applied to a credit digit.
        _creditCurrentNumbers[indexChange] = (_creditCurrentNumbers[indexChange] + 1) % 10;
        _creditImages[indexChange].sprite = _numberSprites[_creditCurrentNumbers[indexChange]];
        _creditColors[indexChange].StartGoingNextColor(CellAnimationObjects.GetNumberColor(_creditCurrentNumbers[indexChange], 1f), _creditImages[indexChange].color, 5f);
    }
}
