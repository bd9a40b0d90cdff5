/*
 * Holds the numbers written in one grid cell and keeps three copies of them in step: the local
 * list _numbers, the grid's saved copy reached through GridScript.Instance, and the digits on
 * screen driven by CellAnimationObjects. A cell shows either one maximized number, its chosen
 * answer, or several minimized candidates, and most edits work out again which of the two applies.
 * User input comes in through HandleInputNumber, which asks the grid whether the number is allowed
 * and lets ChosenNumberApplyChange choose between replacing, adding, minimizing and removing.
 * Replayed actions come in through HandleMemoryAction. While
 * GridScript.Instance.IsUpdatingFromCurrentGrid is set, changes are shown on screen but not
 * written back to the grid's saved copy.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;


public class Cell
{
    private CellAnimationObjects _animationObjects;
    private AudioSource _audioSource;
    private CellScript _cellScript;

    /// <summary>
    /// False until Initialize has run. Focus and input calls are ignored before then, and
    /// SetNumbers chooses its path from this flag.
    /// </summary>
    private bool _isInitialized;
    /// <summary>
    /// Set for a cell holding a given starting number. SetNumbers skips such a cell, and Minimize
    /// leaves its number maximized.
    /// </summary>
    bool _frozenCell;

    List<int> _numbers = new List<int>();
    int _col;
    int _row;

    /// <summary>
    /// True when the cell shows one maximized number. UpdateOneNumberMaximized copies it into the
    /// grid.
    /// </summary>
    public bool _oneNumberMaximized;

    public Cell(int startingNumber, int col, int row, GameObject cell, CellScript cellScript)
    {
        _cellScript = cellScript;

        _numbers = new List<int>();
        _col = col;
        _row = row;

        _animationObjects = new CellAnimationObjects();
        // AssignRenderers matches the child sprites and animations by name. It must run before
        // BeginInitialize touches those sprites.
        _animationObjects.AssignRenderers(cell.GetComponentsInChildren<SpriteRenderer>(), cell.GetComponentsInChildren<Animation>(), cellScript);
        _audioSource = cell.GetComponent<AudioSource>();

        BeginInitialize(startingNumber);
        Initialize(startingNumber);

        GridScript.Instance.SetCellInGrid(this, _col, _row);
    }

    /// <summary>
    /// Unlike in the constructor, _isInitialized is already true here, so the saved numbers of a
    /// resumed grid are applied through the HandleInputNumber path of SetNumbers.
    /// </summary>
    public void ReInitialize(int startingNumber)
    {
        ClearCell();
        BeginInitialize(startingNumber);
        ClearCell();
        Initialize(startingNumber);
    }

    private void BeginInitialize(int startingNumber)
    {
        // A nonzero starting number is a given, so the cell is frozen; 0 means an empty cell that
        // can be edited.
        _frozenCell = startingNumber != 0;

        _animationObjects.Initialize(_frozenCell);
        // When a saved grid is resumed, the numbers added during setup come from that grid, so
        // this flag keeps them from being written back into it. Initialize clears the flag again.
        GridScript.Instance.IsUpdatingFromCurrentGrid = ApplicationModel.GridIsResumed;
        // Set for the length of setup and cleared at the end of Initialize.
        MemoryActionManager.Instance.UnableMemoryActionSave = true;
    }

    private void Initialize(int startingNumber)
    {
        UpdateOneNumberMaximized(false);
        if (startingNumber != 0)
        {
            // The cell is empty here, so AddNumber with forceMinimize false shows the given number
            // maximized.
            AddNumber(startingNumber, false);
        }
        else if (ApplicationModel.GridIsResumed)
        {
            _oneNumberMaximized = SaveLoad.Instance.GridToLoad.CurrentGridOneNumberMaximized[_col][_row];
            // When the saved flag is false, NeverSwitchToMaximize makes every saved number
            // minimized, so a lone saved candidate is not turned into a chosen answer.
            WriteNumberMode writeMode = _oneNumberMaximized ? WriteNumberMode.Normal : WriteNumberMode.NeverSwitchToMaximize;
            SetNumbers(SaveLoad.Instance.GridToLoad.CurrentGrid[_col, _row].Possibilities, writeMode);
        }
        GridScript.Instance.IsUpdatingFromCurrentGrid = false;
        MemoryActionManager.Instance.UnableMemoryActionSave = false;
        _isInitialized = true;
    }

    private void UpdateOneNumberMaximized(bool isMaximized)
    {
        _oneNumberMaximized = isMaximized;
        // Writes the flag into the grid's current-grid object at [col][row] on every call,
        // including during setup.
        GridScript.Instance.CurrentGridObject.CurrentGridOneNumberMaximized[_col][_row] = isMaximized;
    }

    public void GainFocus()
    {
        if (!_isInitialized)
        {
            return;
        }
        _animationObjects.GainFocus(_col, _row, _numbers);
        // A cell with exactly one number plays that number's select sound. An empty cell or a cell
        // with several candidates uses the clip for 0.
        int numberForSound = 0;
        if (_numbers.Count == 1)
        {
            numberForSound = _numbers[0];
        }
        _audioSource.PlayOneShot(ResourcesContainer.Instance.GetSelectSoundClip(numberForSound));
    }

    public void LooseFocus()
    {
        if (!_isInitialized)
        {
            return;
        }
        _animationObjects.LooseFocus(_col, _row);
    }

    public void HandleInputNumber(int number, WriteNumberMode writeNumberMode)
    {
        if (!_isInitialized)
        {
            return;
        }

        // Any error or same-number highlight left from the previous input is cleared before the
        // new input is applied.
        GridScript.Instance.StopErrorAnimation();
        CellAnimationObjects.StopSameNumberSelection(_col, _row);
        if (number == 0)
        {
            ClearCell();
        }
        else
        {
            bool playErrorAnim = ChosenNumberApplyChange(number, writeNumberMode, GridScript.Instance.IsNumberAllowed(number, _row, _col, writeNumberMode));
            // Other cells with the same number are highlighted only when this cell now holds
            // exactly one number. SetNumbers turns this off while it replays a whole list.
            if (!GridScript.Instance.DisableSameNumberSelection && _numbers.Count == 1)
            {
                StartSameNumberSelection();
            }
            if (playErrorAnim)
            {
                GridScript.Instance.StartCellsInErrorAnimation(false, false);
            }
        }
    }

    public void ClearCell()
    {
        GridScript.Instance.StopErrorAnimation();
        ClearNumbersCell();
    }

    public bool IsFrozenCell()
    {
        return _frozenCell;
    }

    internal void SetNumbers(List<int> numbers, WriteNumberMode writeNumberMode)
    {
        // Nothing is done for a frozen cell, or when the cell already holds the same set of
        // numbers in any order.
        if (_frozenCell || SameNumbersInLists(numbers, _numbers))
        {
            return;
        }

        GridScript.Instance.DisableSameNumberSelection = true;
        List<int> newNumbers = new List<int>();
        // The list is copied first because a caller may pass this cell's own list, which
        // GetNumbersDisplayed returns directly. ClearNumbersCell below empties that list before
        // the loop would read it.
        newNumbers.AddRange(numbers);

        // After setup, numbers are replayed as input, so the allowed check and the maximize rules
        // apply. During setup they are added directly.
        if (_isInitialized)
        {
            ClearNumbersCell();
            for (int i = 0; i < newNumbers.Count; i++)
            {
                HandleInputNumber(newNumbers[i], writeNumberMode);
            }
        }
        else
        {
            for (int i = 0; i < newNumbers.Count; i++)
            {
                // Example: in Normal mode, adding [3, 7] to an empty cell shows 3 maximized;
                // adding 7 then minimizes both, because the list is no longer empty.
                AddNumber(newNumbers[i], writeNumberMode == WriteNumberMode.NeverSwitchToMaximize);
            }
        }
        GridScript.Instance.DisableSameNumberSelection = false;
    }

    private bool SameNumbersInLists(List<int> numbers1, List<int> numbers2)
    {
        // The lists count as equal when they have the same length and each element of the first
        // appears somewhere in the second; order does not matter.
        if(numbers1.Count == numbers2.Count)
        {
            bool areSameList = true;
            bool isPresent = false;

            for (int i = 0; i < numbers1.Count; i++)
            {
                isPresent = false;
                for (int j = 0; j < numbers2.Count; j++)
                {
                    if (numbers1[i] == numbers2[j])
                    {
                        isPresent = true;
                        break;
                    }
                }
                if (!isPresent)
                {
                    areSameList = false;
                    break;
                }
            }
            return areSameList;
        }
        return false;
    }

    internal List<int> GetNumbersDisplayed()
    {
        // Returns the live list, not a copy, so callers see later changes and anything they change
        // alters the cell.
        return _numbers;
    }

    internal void AddNumber(int number, bool forceMinimize)
    {
        // Only a number written into an empty cell without forceMinimize becomes maximized. Any
        // second number minimizes all the digits.
        if (forceMinimize || _numbers.Count > 0)
        {
            UpdateOneNumberMaximized(false);
        }
        else
        {
            UpdateOneNumberMaximized(true);
        }

        if (_oneNumberMaximized)
        {
            _animationObjects.MaximizeAll();
        }
        else
        {
            _animationObjects.MinimizeAll();
        }
        AddNumberSimple(number);
    }

    internal void AddNumberSimple(int number)
    {
        _numbers.Add(number);
        // During resume or setup the grid already has this number, so it is not written again.
        if (!GridScript.Instance.IsUpdatingFromCurrentGrid)
        {
            GridScript.Instance.CurrentGridAddNumberToCell(_col, _row, number, _oneNumberMaximized);
        }

        // 0 is stored but never shown, because digit animators exist only for 1 to 9.
        if (number != 0)
        {
            _animationObjects.Show(number);
        }
    }

    internal bool ReplaceNumber(int number)
    {
        // StartAddingMemoryActionsInBulk and StopAddingMemoryActionsInBulk bracket the clear, the
        // grid write and the display change below.
        MemoryActionManager.Instance.StartAddingMemoryActionsInBulk();
        _animationObjects.ClearCell(_numbers);
        GridScript.Instance.StopErrorAnimation();
        if (!GridScript.Instance.IsUpdatingFromCurrentGrid)
        {
            GridScript.Instance.CurrentGridReplaceCellNumber(_col, _row, number);
        }
        // Whatever the cell held before, it ends with only this number, shown maximized.
        _numbers.Clear();
        _numbers.Add(number);

        UpdateOneNumberMaximized(true);
        _animationObjects.MaximizeAll();
        _animationObjects.Show(number);
        MemoryActionManager.Instance.StopAddingMemoryActionsInBulk();
        return true;
    }
    private void RemoveNumber(int number)
    {
        // Saved before any change, so the grid is told whether the removed number was maximized.
        bool wasMaximized = _oneNumberMaximized;
        if (number != 0)
        {
            _animationObjects.Hide(number);
        }
        // List.Remove drops only the first match and does nothing if the number is absent.
        _numbers.Remove(number);
        if (_numbers.Count == 0)
        {
            // An empty cell sets its digits back to full size so the next single number appears
            // full size, but the flag stays false.
            _animationObjects.MaximizeAll();
            UpdateOneNumberMaximized(false);
        }
        else if (_numbers.Count == 1 && GridScript.Instance.IsNumberAllowed(_numbers[0], _row, _col, WriteNumberMode.Normal))
        {
            // One remaining candidate that the grid allows becomes the chosen answer on its own. A
            // candidate that is not allowed stays minimized.
            UpdateOneNumberMaximized(true);
            _animationObjects.MaximizeAll();
        }

        if (!GridScript.Instance.IsUpdatingFromCurrentGrid)
        {
            GridScript.Instance.CurrentGridRemoveNumberToCell(_col, _row, number, wasMaximized);
        }
    }

    /// <summary>
    /// Returns true when the caller should start the error animation. An allowed number in Replace
    /// mode replaces everything. A new number is added minimized in NeverSwitchToMaximize mode, in
    /// Normal mode when the cell already has numbers, or when it is not allowed. A number already
    /// present is removed if there are others. Example: a cell holding only 4 maximized receives 4
    /// in Normal mode and is minimized; a second 4 then removes it.
    /// </summary>
    internal bool ChosenNumberApplyChange(int number, WriteNumberMode writeNumberMode, bool isNumberAllowed)
    {
        if (isNumberAllowed && writeNumberMode == WriteNumberMode.Replace)
        {
            ReplaceNumber(number);
        }
        else if (!_numbers.Contains(number))
        {
            int lastNumber = GridScript.Instance.LastAddedNumber;
            bool forceMinimize = writeNumberMode == WriteNumberMode.NeverSwitchToMaximize || (writeNumberMode == WriteNumberMode.Normal && _numbers.Count > 0) || !isNumberAllowed;
            AddNumber(number, forceMinimize);
            // When the number equals the grid's LastAddedNumber,
            // RemoveInvolvedCellsInErrorAndMinimize handles it and no error animation is
            // requested.
            if (lastNumber == number)
            {
                GridScript.Instance.RemoveInvolvedCellsInErrorAndMinimize(number, _col, _row);
                return false;
            }
        }
        else
        {
            if (_numbers.Count > 1)
            {
                RemoveNumber(number);
                return false;
            }
            else if (_numbers.Count == 1 && (writeNumberMode == WriteNumberMode.Normal))
            {
                if(!_oneNumberMaximized)
                {
                    RemoveNumber(number);
                }
                else
                {
                    Minimize();
                }
                return false;
            }
        }
        // Reached after an allowed Replace, a plain add, or a lone number in a mode other than
        // Normal. Only a number that is not allowed returns true here.
        return !isNumberAllowed;
    }

    public void ClearNumbersCell()
    {
        _animationObjects.ClearCell(_numbers);
        CellAnimationObjects.StopSameNumberSelection(_col, _row);
        if (!GridScript.Instance.IsUpdatingFromCurrentGrid)
        {
            // The grid receives the numbers being removed, so the list may only be cleared after
            // this call.
            GridScript.Instance.CurrentGridClearCell(_col, _row, _numbers);
        }
        _numbers.Clear();
    }

    internal void StopSameNumberSelectionVisualOnly(List<int> numbers)
    {
        // Only cells that share at least one number with the given list drop the highlight.
        if(_numbers.Intersect(numbers).Any())
        {
            _animationObjects.StopSameNumberSelectionVisualOnly();
        }
    }

    public void StartSameNumberSelection()
    {
        // Needs at least one number. Callers in this class call it only when the cell holds
        // exactly one.
        _animationObjects.StartSameNumberSelection(_numbers[0]);
    }

    internal void StartSameNumberSelectionVisualOnly(Color color)
    {
        _animationObjects.StartSameNumberSelectionVisualOnly(color);
    }

    internal void StartErrorAnimation(bool isInError)
    {
        _animationObjects.StartErrorAnimation(isInError);
    }

    internal void StopErrorAnimation()
    {
        _animationObjects.StopErrorAnimation();
    }

    internal void StartInvolvedCellsSelectionVisualOnly()
    {
        _animationObjects.StartInvolvedCellsSelectionVisualOnly();
    }

    internal void StopInvolvedCellsSelectionVisualOnly()
    {
        _animationObjects.StopInvolvedCellsSelectionVisualOnly();
    }

    internal int GetCol()
    {
        return _col;
    }

    internal int GetRow()
    {
        return _row;
    }

    internal void HandleMemoryAction(MemoryActionData memoryAction)
    {
        switch(memoryAction.Action)
        {
            case GridAction.AddMaxi:
                // Actions on a single number carry that number at index 0.
                AddNumber(memoryAction.Numbers[0], false);
                break;
            case GridAction.AddMini:
                AddNumber(memoryAction.Numbers[0], true);
                break;
            case GridAction.Remove:
                RemoveNumber(memoryAction.Numbers[0]);
                break;
            case GridAction.ReplaceMaxi:
                ClearCell();
                // Clears the cell and adds every number again. With AddNumber(n, false) the first
                // number is maximized and a second one minimizes them all.
                foreach(int number in memoryAction.Numbers)
                {
                    AddNumber(number, false);
                }
                break;
            case GridAction.ReplaceMini:
                ClearCell();
                foreach (int number in memoryAction.Numbers)
                {
                    AddNumber(number, true);
                }
                break;
            case GridAction.Clear:
                ClearCell();
                break;
        }
    }

    internal void FrozeCell(bool freezeOrUnfreeze)
    {
        _frozenCell = freezeOrUnfreeze;
        // A frozen cell counts as having its answer chosen. Unfreezing also clears the maximized
        // flag.
        UpdateOneNumberMaximized(freezeOrUnfreeze); 
        _animationObjects.FrozeCell(_frozenCell);
        if(freezeOrUnfreeze)
        {
            // Freezing removes this position from the memory action list.
            MemoryActionManager.Instance.RemoveCellFromActionList(_col, _row);
        }
    }

    internal bool SolutionIsChosen()
    {
        // An answer counts as chosen exactly when the cell shows one maximized number.
        return _oneNumberMaximized;
    }

    internal void Minimize()
    {
        // Frozen cells keep their given number maximized.
        if(!_frozenCell)
        {
            UpdateOneNumberMaximized(false);
            _animationObjects.MinimizeAll();
        }
    }
}
