/*
 * Drives what one grid cell shows on screen. This covers the focus, involved-cell, same-number,
 * frozen and error overlay sprites, plus nine NumberAnimator instances that show, hide, darken and
 * resize the digits 1 to 9. AssignRenderers must be called first, since it creates the animators
 * and binds every sprite and legacy Animation by its GameObject name; Cell does this in its
 * constructor before Initialize. Highlights that cover several cells go through
 * GridScript.Instance, which gives the same-number and involved cells. Each of those cells then
 * calls the VisualOnly methods of its own instance. GetNumberColor supplies the per-number tint
 * used here and by ColorAnimator.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CellAnimationObjects
{
    private static int cellErrorAnimationState = Animator.StringToHash("Base Layer.CellErrorAnimation");
    private SpriteRenderer _selectionSprite;
    private SpriteRenderer _selectionSpriteSquare;
    private SpriteRenderer _selectionInvolvedSprite;
    private SpriteRenderer _frozenSprite;
    private SpriteRenderer _selectionSameNumberSprite;

    private Sprite _errorSpritePlein;
    private Sprite _errorSpriteSquare;
    private SpriteRenderer _errorSprite;
    private Animation _errorAnimator;

    private Animation _selectionAnimator;
    private Animation _selectionInvolvedAnimator;
    private Animation _selectionSameNumberAnimator;

    private NumberAnimator[] _numberAnimators;
    
    public CellAnimationObjects()
    {
    }

    /// <summary>
    /// Sets the frozen overlay, sets the digits to full size, and hides any leftover same-number
    /// highlight.
    /// </summary>
    public void Initialize(bool isFrozen)
    {
        FrozeCell(isFrozen);
        _selectionSameNumberSprite.enabled = false;
    }

    public void FrozeCell(bool isFrozen)
    {
        _frozenSprite.enabled = isFrozen;
        // Frozen and unfrozen cells alike have their digits set back to full size.
        MaximizeAll();
    }

    public void AssignRenderers(SpriteRenderer[] renderers, Animation[] animations, MonoBehaviour script)
    {
        // Digit i+1 takes index i+1 of the first sprite sheet and index i of the second.
        Sprite[] resources = Resources.LoadAll<Sprite>("Sprites/chiffres/chiffres");
        Sprite[] resourcesPleins = Resources.LoadAll<Sprite>("Sprites/chiffres_pleins");
        _numberAnimators = new NumberAnimator[9];
        // The animators are created before the renderer loop because
        // TestAndAssignNumberSpriteRenderer writes into them.
        for(int i = 0; i < 9; i++)
        {
            _numberAnimators[i] = new NumberAnimator(resources[i + 1], resourcesPleins[i], script);
        }
        _errorSpritePlein = Resources.Load<Sprite>("Sprites/selection");
        _errorSpriteSquare = Resources.Load<Sprite>("Sprites/selection pour anim");

        // Children are matched by exact GameObject name. Names that are not overlays are tried as
        // Number1 to Number9, and anything else is ignored.
        foreach (var item in renderers)
        {
            if (item.name == "SelectionSprite")
            {
                _selectionSprite = item;
            }
            else if (item.name == "SelectionSpriteSquare")
            {
                _selectionSpriteSquare = item;
            }
            else if (item.name == "FrozenSprite")
            {
                _frozenSprite = item;
            }
            else if (item.name == "SelectionSameNumberSprite")
            {
                _selectionSameNumberSprite = item;
            }
            else if (item.name == "ErrorSprite")
            {
                _errorSprite = item;
            }
            else if (item.name == "SelectionInvolvedSprite")
            {
                _selectionInvolvedSprite = item;
            }
            else if (TestAndAssignNumberSpriteRenderer(item))
            {
            }
        }

        foreach (var item in animations)
        {
            if (item.name == "ErrorSprite")
            {
                _errorAnimator = item;
                // Plays at a quarter of its authored speed, as does the involved-cell clip below.
                _errorAnimator["CellErrorAnimation"].speed = 0.25f;
            }
            else if (item.name == "SelectionSprite")
            {
                _selectionAnimator = item;
            }
            else if (item.name == "SelectionInvolvedSprite")
            {
                _selectionInvolvedAnimator = item;
                _selectionInvolvedAnimator["InvolvedCellSelectionAnimation"].speed = 0.25f;
            }
            else if (item.name == "SelectionSameNumberSprite")
            {
                _selectionSameNumberAnimator = item;
            }
            else if (TestAndAssignNumberAnimation(item))
            {
            }
        }
    }
    /// <summary>
    /// Example: a renderer named Number3 is bound to the animator at index 2.
    /// </summary>
    private bool TestAndAssignNumberSpriteRenderer(SpriteRenderer item)
    {
        for (int i = 0; i < 9; i++)
        {
            if (item.name == "Number" + (i + 1))
            {
                _numberAnimators[i].SetRenderer(item);
                return true;
            }
        }
        return false;
    }

    public bool TestAndAssignNumberAnimation(Animation item)
    {
        for (int i = 0; i < 9; i++)
        {
            if (item.name == "Number" + (i + 1))
            {
                _numberAnimators[i].SetAnimation(item);
                return true;
            }
        }
        return false;
    }

    internal void StartErrorAnimation(bool isInError)
    {
        // The object is switched back on first because StopErrorAnimation deactivates it.
        _errorSprite.gameObject.SetActive(true);
        _errorSprite.enabled = true;
        // An error uses the square sprite with CellErrorAnimation; otherwise the other sprite
        // plays CellNoErrorAnimation. PlayMode.StopAll stops any clip already playing on this
        // Animation.
        if (isInError)
        {
            _errorSprite.sprite = _errorSpriteSquare;
            _errorAnimator.Play("CellErrorAnimation", PlayMode.StopAll);
        }
        else
        {
            _errorSprite.sprite = _errorSpritePlein;
            _errorAnimator.Play("CellNoErrorAnimation", PlayMode.StopAll);
        }
    }

    internal void StopErrorAnimation()
    {
        _errorSprite.enabled = false;
        // The colour is set to fully transparent black before the object is deactivated.
        _errorSprite.color = new Color(0, 0, 0, 0);
        _errorSprite.gameObject.SetActive(false);
    }

    internal void StartSameNumberSelection(int number)
    {
        // Every cell the grid lists as holding this number is tinted with that number's colour.
        foreach (Cell cell in GridScript.Instance.GetSameNumberCells(number))
        {
            cell.StartSameNumberSelectionVisualOnly(GetNumberColor(number));
        }
    }
    /// <summary>
    /// Tracks one digit through the states Show, Black, UnBlack and Hide. Each method acts only
    /// from the states it checks and otherwise does nothing, so a repeated call changes nothing.
    /// </summary>
    private class NumberAnimator
    {
        private Sprite _sprite;
        private Sprite _spriteFull;
        private SpriteRenderer _renderer;
        private Animation _animation;
        private NumberState _state;
        private NumberState _previousState;
        private MonoBehaviour _scriptForCoroutine;

        /// <summary>
        /// Starts true, so the first MaximizeAll does nothing and the first Minimize swaps the
        /// sprite.
        /// </summary>
        private bool _isMaximized = true;

        public NumberAnimator(Sprite sprite, Sprite spriteFull, MonoBehaviour script)
        {
            _sprite = sprite;
            _spriteFull = spriteFull;
            _scriptForCoroutine = script;
        }

        internal void UnTurnBlack()
        {
            if (_state == NumberState.Black)
            {
                // QueueMode.PlayNow starts the Show clip at once instead of after the clips
                // already playing.
                _animation.PlayQueued("Show", QueueMode.PlayNow);
                _state = NumberState.UnBlack;
                _previousState = NumberState.Black;
            }
        }

        internal void Show()
        {
            // Blend fades the Show clip in without stopping the other clips.
            if (_state == NumberState.Idle || _state == NumberState.Hide)
            {
                _renderer.gameObject.SetActive(true);
                _renderer.enabled = true;
                _animation.Blend("Show");
                _previousState = _state;
                _state = NumberState.Show;
            }
        }
        internal void TurnBlack()
        {
            if (_state == NumberState.Show)
            {
                // From Show, the darkening waits in the queue until the current clips finish. From
                // UnBlack, the Show clip is stopped so TurnBlackOnly plays at once.
                _animation.PlayQueued("TurnBlackOnly");
                _previousState = _state;
                _state = NumberState.Black;
            }
            else if (_state == NumberState.UnBlack)
            {
                _animation.Stop("Show");
                _animation.Play("TurnBlackOnly");
                _previousState = _state;
                _state = NumberState.Black;
            }
        }
        internal void Hide()
        {
            // Disables and deactivates the renderer at once; no Hide clip is played.
            if (_state == NumberState.Black || _state == NumberState.Show || _state == NumberState.UnBlack)
            {
                _previousState = _state;
                _state = NumberState.Hide;
                _renderer.enabled = false;
                _renderer.gameObject.SetActive(false);
            }
        }

        internal void SetRenderer(SpriteRenderer item)
        {
            item.sprite = _sprite;
            _renderer = item;
        }

        internal void SetAnimation(Animation item)
        {
            _animation = item;
            // Show and Hide are on layer 1 and Maximize and Minimize are on layer 2. Play stops
            // clips only in its own layer, so a resize does not cut off a Show.
            _animation["Show"].layer = 1;
            _animation["Hide"].layer = 1;

            _animation["Maximize"].layer = 2;
            _animation["Minimize"].layer = 2;
        }

        internal void Maximize()
        {
            if (!_isMaximized)
            {
                // _sprite is used at full size and _spriteFull when minimized. The _isMaximized
                // check makes a repeated call do nothing.
                _renderer.sprite = _sprite;
                _animation.Play("Maximize");
                _isMaximized = true;
            }
        }

        internal void Minimize()
        {
            if (_isMaximized)
            {
                _renderer.sprite = _spriteFull;
                _animation.Play("Minimize");
                _isMaximized = false;
            }
        }

        /// <summary>
        /// Checks every 0.1 seconds until the clip for the given state stops playing, then sets
        /// _state.
        /// </summary>
        IEnumerator SetState(NumberState state)
        {
            string animationName = GetAnimationName(state);
            while(_animation.IsPlaying(animationName))
            {
                yield return new WaitForSeconds(0.1f);
            }
            _state = state;
        }

        string GetAnimationName(NumberState state)
        {
            switch(state)
            {
                case NumberState.Idle:
                    return "Idle";
                case NumberState.Hide:
                    return "Hide";
                case NumberState.Black:
                    return "TurnBlackOnly";
                case NumberState.Show:
                    return "Show";
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// Logs the names of the clips playing on this digit, prefixed with caller. It then checks
        /// once per frame and logs again whenever that set of clips changes, until nothing is
        /// playing.
        /// </summary>
        IEnumerator ShowState(string caller)
        {
            string baseName = caller + "|Animation list :";
            string previousAnimationName = baseName;
            foreach (AnimationState state in _animation)
            {
                if (_animation.IsPlaying(state.name))
                {
                    previousAnimationName += state.name + "|";
                }
            }
            Debug.Log(previousAnimationName);

            while (_animation.isPlaying)
            {
                string animationName = baseName;
                foreach (AnimationState state in _animation)
                {
                    if (_animation.IsPlaying(state.name))
                    {
                        animationName += state.name + "|";
                    }
                }
                if (animationName != previousAnimationName)
                {
                    Debug.Log(animationName);
                }
                previousAnimationName = animationName;
                yield return null;
            }
        }
    }

    internal void StartSameNumberSelectionVisualOnly(Color color)
    {
        // The overlay is activated, tinted and played, and every digit currently in Show or
        // UnBlack turns black.
        _selectionSameNumberSprite.gameObject.SetActive(true);
        _selectionSameNumberSprite.color = color;
        _selectionSameNumberSprite.enabled = true;
        _selectionSameNumberAnimator.Play("SelectionSameNumberAnimation", PlayMode.StopAll);
        for (int i = 0; i < 9; i++)
        {
            _numberAnimators[i].TurnBlack();
        }
    }

    public static void StopSameNumberSelection(int col, int row)
    {
        GridScript.Instance.StopSameNumberSelection(col, row);
    }

    internal void StopSameNumberSelectionVisualOnly()
    {
        _selectionSameNumberSprite.enabled = false;
        _selectionSameNumberAnimator.Play("SelectionSameNumberAnimation", PlayMode.StopAll);
        _selectionSameNumberSprite.gameObject.SetActive(false);

        for (int i = 0; i < 9; i++)
        {
            // Only digits left in Black start playing Show again.
            _numberAnimators[i].UnTurnBlack();
        }
    }

    public void StartInvolvedCellsSelectionVisualOnly()
    {
        _selectionInvolvedSprite.gameObject.SetActive(true);
        _selectionInvolvedSprite.enabled = true;
        _selectionInvolvedAnimator.Play("InvolvedCellSelectionAnimation", PlayMode.StopAll);
    }

    public void StopInvolvedCellsSelectionVisualOnly()
    {
        _selectionInvolvedSprite.enabled = false;
        _selectionInvolvedAnimator.Stop("InvolvedCellSelectionAnimation");
        _selectionInvolvedSprite.gameObject.SetActive(false);
    }

    void StopInvolvedCellsSelection(int _col, int _row)
    {
        foreach (var cell in GridScript.Instance.GetOtherInvolvedCells(_col, _row))
        {
            cell.StopInvolvedCellsSelectionVisualOnly();
        }
    }

    /// <summary>
    /// Numbers 0 to 9 map to fixed tints with the given alpha. Any other number gets opaque white
    /// and ignores transparency.
    /// </summary>
    public static Color GetNumberColor(int number, float transparency = 1)
    {
        switch (number)
        {
            case 0:
                return new Color(1f, 0.684f, 1f, transparency);
            case 1:
                return new Color(0.711f, 1f, 0.419f, transparency);
            case 2:
                return new Color(0.404f, 1f, 0.404f, transparency);
            case 3:
                return new Color(0.412f, 1f, 0.708f, transparency);
            case 4:
                return new Color(0.434f, 1f, 1f, transparency);
            case 5:
                return new Color(0.449f, 0.726f, 1f, transparency);
            case 6:
                return new Color(0.603f, 0.603f, 1f, transparency);
            case 7:
                return new Color(0.692f, 0.382f, 1f, transparency);
            case 8:
                return new Color(1f, 0.331f, 1f, transparency);
            case 9:
                return new Color(1f, 0.684f, 1f, transparency);
            default:
                return Color.white;
        }
    }

    internal void GainFocus(int _col, int _row, List<int> Numbers)
    {
        _selectionSprite.gameObject.SetActive(true);
        _selectionSprite.enabled = true;
        _selectionSpriteSquare.enabled = true;
        _selectionAnimator.Play("CellSelectionAnimation", PlayMode.StopAll);
        // The same-number highlight starts only for a cell holding exactly one number.
        if (Numbers.Count == 1)
        {
            StartSameNumberSelection(Numbers[0]);
        }
        // The grid decides which other cells are involved with this position.
        StartInvolvedCellsSelection(_col, _row);
    }

    void StartInvolvedCellsSelection(int _col, int _row)
    {
        foreach (var cell in GridScript.Instance.GetOtherInvolvedCells(_col, _row))
        {
            cell.StartInvolvedCellsSelectionVisualOnly();
        }
    }

    internal void LooseFocus(int _col, int _row)
    {
        _selectionSprite.enabled = false;
        _selectionSpriteSquare.enabled = false;
        _selectionSprite.gameObject.SetActive(false);
        // Clears both the grid-wide same-number highlight and the involved-cell highlights.
        StopSameNumberSelection(_col, _row);
        StopInvolvedCellsSelection(_col, _row);
    }

    internal void MinimizeAll()
    {
        // Needs AssignRenderers to have run, since _numberAnimators is null until then.
        foreach (var numberAnimator in _numberAnimators)
        {
            numberAnimator.Minimize();
        }
    }

    internal void MaximizeAll()
    {
        foreach (var numberAnimator in _numberAnimators)
        {
            numberAnimator.Maximize();
        }
    }

    internal void Show(int number)
    {
        // number must be 1 to 9. Because the array has nine elements, 0 or any larger number
        // throws.
        _numberAnimators[number - 1].Show();
    }

    internal void Hide(int number)
    {
        _numberAnimators[number - 1].Hide();
    }

    internal void ClearCell(List<int> _numbers)
    {
        // Hides all nine digit animators.
        for (int i = 0; i < 9; i++)
        {
            _numberAnimators[i].Hide();
        }
    }
}
