/*
 * Runs one game scene, from choosing its grid to the game-over panel. Start resets shared state,
 * takes a grid from the save, the generator cache or creation mode, and places 81 cell copies.
 * SetCellInGrid fills _cells, indexed [col, row], and each model edit goes through the CurrentGrid
 * methods, which also log it with MemoryActionManager for undo and redo. After each number entry
 * NumberScript calls UpdateNumberIsOverState and CheckAndStartGameOver. Update advances the shared
 * timer and ends Time Attack when it reaches zero.
 */
using Assets;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class GridScript : MonoBehaviour
{
    /// <summary>
    /// Set in Awake so NumberScript and other scripts reach the active grid without a reference.
    /// </summary>
    public static GridScript Instance;

    public GameObject CellPrefab;
    public GameObject GameOverPanel;
    public AudioSource AudioSource;

    public bool IsUpdatingFromCurrentGrid;
    public bool DisableSameNumberSelection;
    public int LastAddedNumber;

    /// <summary>
    /// Slots stay null until each cell calls SetCellInGrid.
    /// </summary>
    private Cell[,] _cells = new Cell[9, 9];
    /// <summary>
    /// Kept free of duplicates by SetCellInError. Filled by IsNumberAllowed and animated later by
    /// StartCellsInErrorAnimation.
    /// </summary>
    private List<Cell> _cellsInError = new List<Cell>();
    /// <summary>
    /// Stops the game-over paths from running twice, for example a timer expiry after a win.
    /// </summary>
    private bool _isGameOver;

    public ExtendedGridObject CurrentGridObject { get; private set; }

    /// <summary>
    /// The live grid is cloned first, so adding timer values and frozen cells as starting cells
    /// leaves it unchanged.
    /// </summary>
    public ExtendedGridObject CurrentGridObjectForSave
    {
        get
        {
            var gridToSave = CurrentGridObject.Clone();
            gridToSave.SetGameTimeForSave(ApplicationModel.Timer.GetElapsedTimeForSave(), ApplicationModel.Timer.GetTimeToSubstractForSave());
            gridToSave.UpdateStartingCellsFromFrozenCells(_cells);
            return gridToSave;
        }
    }

    void Awake()
    {
        Instance = this;
    }

    void Start()
    {
        // Undo history, timer and selected cell are static state from any earlier game, so they
        // are cleared before a grid is chosen.
        MemoryActionManager.Instance.ResetMemory();
        ApplicationModel.Timer.Reset();
        NumberScript.CurrentCell = null;

        if (ApplicationModel.GridIsResumed)
        {
            // A resumed game uses a clone of the loaded grid. Its timer gets back the saved
            // elapsed time and the saved time to subtract.
            CurrentGridObject = SaveLoad.Instance.GridToLoad.Clone();
            ApplicationModel.Timer.UpdateTimer(SaveLoad.Instance.GridToLoad.GetGameTimeFromSave());
            ApplicationModel.Timer.AddTime(SaveLoad.Instance.GridToLoad.GetTimeToSubstractFromSave());
        }
        else
        {
            switch (ApplicationModel.Mode)
            {
                case Mode.Normal:
                    CurrentGridObject = GridCacheManager.Instance.GetGridAndStartGeneratingNew(ApplicationModel.Difficulty);
                    break;
                case Mode.TimeAttack:
                    CurrentGridObject = GridCacheManager.Instance.GetTimeAttackGridAndStartGeneratingNew((int)ApplicationModel.TimeAttackLevel);
                    // Time Attack starts from a time budget added on top of the reset timer.
                    ApplicationModel.Timer.AddTime(ApplicationModel.TimeAttackStartingTime);
                    break;
                case Mode.Creation:
                    CurrentGridObject = Grid.CreateGridForCreationMode();
                    break;
            }
        }

        if (ApplicationModel.RankedMode == RankedMode.NoPower || ApplicationModel.RankedMode == RankedMode.WithPower)
        {
            // WithPower starts the ranked credit manager at COST_RANKED_WITH_POWER and NoPower
            // starts it at 0.
            int credits = ApplicationModel.RankedMode == RankedMode.WithPower ? CreditManager.COST_RANKED_WITH_POWER : 0;
            CreditManager.ChangeInstance(new RankedModeCreditManager(credits));
        }

        for (int col = 0; col < 9; col++)
        {
            for (int row = 0; row < 9; row++)
            {
                GameObject cellObject = Instantiate(CellPrefab);
                cellObject.name = "Cell " + col + " " + row;
                // Centres the grid on this object with rows going down: cell 0 0 sits at (-4, 4)
                // and cell 8 8 at (4, -4).
                cellObject.transform.position = transform.position + new Vector3(col - 4f, 4f - row, 0f);
                CellScript cellScript = cellObject.GetComponent<CellScript>();
                cellScript.SetPositionInGrid(col, row);
                cellScript.SetStartingNumber(GetStartingNumber(col, row));
            }
        }
    }

    void Update()
    {
        ApplicationModel.Timer.UpdateTimer(Time.deltaTime);
        // The check runs only in Time Attack before game over, once the displayed time drops to
        // zero or below.
        if (ApplicationModel.Mode == Mode.TimeAttack && !_isGameOver && ApplicationModel.Timer.GetCurrentTimeToDisplay() <= 0f)
        {
            StartTimeAttackGameOver();
        }
    }

    private int GetStartingNumber(int col, int row)
    {
        // 0 stands for an empty cell; a starting cell gives its first number.
        CellObject cellObject = CurrentGridObject.CurrentGrid[col, row];
        return cellObject.IsStartingCell ? cellObject[0] : 0;
    }

    internal void SetCellInGrid(Cell cell, int col, int row)
    {
        _cells[col, row] = cell;
        // UpdateNumberIsOverState reads every cell, so it waits until all 81 have registered.
        if (AllCells().All(c => c != null))
        {
            UpdateNumberIsOverState();
        }
    }

    private IEnumerable<Cell> AllCells()
    {
        return _cells.Cast<Cell>();
    }

    /// <summary>
    /// True when a solution is chosen and exactly one number is displayed.
    /// </summary>
    private static bool HoldsOneBigNumber(Cell cell)
    {
        return cell.SolutionIsChosen() && cell.GetNumbersDisplayed().Count == 1;
    }

    private static bool HoldsBigNumber(Cell cell, int number)
    {
        return HoldsOneBigNumber(cell) && cell.GetNumbersDisplayed()[0] == number;
    }

    internal void CurrentGridAddNumberToCell(int col, int row, int number, bool isMaximized)
    {
        // The model is updated and LastAddedNumber set before the action is logged for undo.
        CurrentGridObject.CurrentGrid[col, row].Add(number);
        LastAddedNumber = number;
        MemoryActionManager.Instance.CurrentGridAddNumberToCell(col, row, number, isMaximized);
    }

    internal void CurrentGridRemoveNumberToCell(int col, int row, int number, bool wasMaximized)
    {
        CurrentGridObject.CurrentGrid[col, row].Remove(number);
        MemoryActionManager.Instance.CurrentGridRemoveNumberToCell(col, row, number, wasMaximized);
    }

    internal void CurrentGridClearCell(int col, int row, List<int> numbers)
    {
        CurrentGridObject.CurrentGrid[col, row].Clear();
        // The maximized flag of the cell goes with the numbers into the undo record.
        MemoryActionManager.Instance.CurrentGridClearCell(col, row, numbers, CurrentGridObject.CurrentGridOneNumberMaximized[col][row]);
    }

    internal void CurrentGridReplaceCellNumber(int col, int row, int number)
    {
        // The possibilities are copied into a new list before Clear, so the record keeps the old
        // numbers. The new number is then added as maximized.
        CurrentGridClearCell(col, row, new List<int>(CurrentGridObject.CurrentGrid[col, row].Possibilities));
        CurrentGridAddNumberToCell(col, row, number, true);
    }

    public void CurrentGridUndo()
    {
        // The scene cells are passed along so the memory manager can change their display as well
        // as the model.
        MemoryActionManager.Instance.CurrentGridUndo(_cells);
    }

    public void CurrentGridRedo()
    {
        MemoryActionManager.Instance.CurrentGridRedo(_cells);
    }

    internal bool IsNumberAllowed(int number, int row, int col, WriteNumberMode writeNumberMode)
    {
        bool isAllowed = true;
        // Every peer holding this number as its single big number is marked in error, not just the
        // first. With 5 placed at 0 0, a 5 at 0 7 (same column) and one at 2 2 (same block) are
        // both marked and the result is false. Nothing animates until StartCellsInErrorAnimation.
        foreach (var cell in GetOtherInvolvedCells(col, row).Where(c => HoldsBigNumber(c, number)))
        {
            SetCellInError(cell.GetCol(), cell.GetRow());
            isAllowed = false;
        }
        return isAllowed;
    }

    internal void SetCellInError(int col, int row)
    {
        if (!_cellsInError.Contains(_cells[col, row]))
        {
            _cellsInError.Add(_cells[col, row]);
        }
    }

    internal void MinimizeCellInError(int col, int row)
    {
        _cells[col, row].Minimize();
    }

    internal void StartCellsInErrorAnimation(bool showNoErrorAnimation, bool showGlobalAnimation)
    {
        // If any cells are marked, only they animate with true; otherwise all 81 animate with
        // false, and only when showNoErrorAnimation is set.
        if (_cellsInError.Any())
        {
            _cellsInError.ForEach(cell => cell.StartErrorAnimation(true));
        }
        else if (showNoErrorAnimation)
        {
            foreach (var cell in AllCells())
            {
                cell.StartErrorAnimation(false);
            }
        }
    }

    internal void StopErrorAnimation()
    {
        foreach (var cell in AllCells())
        {
            cell.StopErrorAnimation();
        }
        // The marks are cleared after the animations stop, ready for the next check.
        _cellsInError.Clear();
    }

    internal void RemoveInvolvedCellsInErrorAndMinimize(int number, int col, int row)
    {
        // Conflicting peers leave the error list, stop animating and are minimized.
        foreach (var cell in GetOtherInvolvedCells(col, row).Where(c => HoldsBigNumber(c, number)))
        {
            _cellsInError.Remove(cell);
            cell.StopErrorAnimation();
            cell.Minimize();
        }
    }

    internal void SetCellAsFrozen(int col, int row)
    {
        // A cell without exactly one big number is left as it is.
        if (HoldsOneBigNumber(_cells[col, row]))
        {
            _cells[col, row].FrozeCell(true);
        }
    }

    internal List<Cell> GetSameNumberCells(int number)
    {
        // Matches any cell whose displayed numbers contain the number, whatever their count.
        return AllCells().Where(cell => cell.GetNumbersDisplayed().Contains(number)).ToList();
    }

    internal void StopSameNumberSelection(int col, int row)
    {
        List<int> numbers = _cells[col, row].GetNumbersDisplayed();
        foreach (var cell in AllCells())
        {
            cell.StopSameNumberSelectionVisualOnly(numbers);
        }
    }

    internal List<Cell> GetOtherInvolvedCells(int col, int row)
    {
        // Excludes the cell itself and keeps those in its column, its row or its 3x3 block by
        // integer division. For col 4 row 7 the block is columns 3 to 5 and rows 6 to 8, giving 20
        // peers in all.
        return AllCells().Where(cell => (cell.GetCol() != col || cell.GetRow() != row) &&
            (cell.GetCol() == col || cell.GetRow() == row || (cell.GetCol() / 3 == col / 3 && cell.GetRow() / 3 == row / 3))).ToList();
    }

    internal ExtendedGridObject GetCurrentGridCopy()
    {
        return CurrentGridObject.Clone();
    }

    internal bool CurrentGridIsValid(out List<int> colsInError, out List<int> rowsInError)
    {
        return GridHelper.GridIsValid(CurrentGridObject, out colsInError, out rowsInError);
    }

    internal void ApplyPowerReducePossibilities(GridObject gridReduced)
    {
        // All changes are logged between the bulk start and stop calls. Cells already holding a
        // single big number keep it; the others take the reduced possibilities.
        MemoryActionManager.Instance.StartAddingMemoryActionsInBulk();
        foreach (var cell in AllCells().Where(c => !HoldsOneBigNumber(c)))
        {
            cell.SetNumbers(gridReduced[cell.GetCol(), cell.GetRow()].Possibilities, WriteNumberMode.NeverSwitchToMaximize);
        }
        MemoryActionManager.Instance.StopAddingMemoryActionsInBulk();
    }

    internal void ApplyCellSolution(List<int> numbers, int col, int row)
    {
        _cells[col, row].HandleInputNumber(numbers[0], WriteNumberMode.Replace);
    }

    public void UpdateNumberIsOverState()
    {
        foreach (var numberScript in FindObjectsOfType<NumberScript>())
        {
            // Command 4 tests number 5. The Clear button's command 9 tests 10, which no cell
            // holds, so it always stays at full opacity. A number is over when exactly 9 cells
            // hold it as their single big number.
            int number = (int)numberScript.ButtonCommand + 1;
            numberScript.SetNumberIsOver(AllCells().Count(cell => HoldsBigNumber(cell, number)) == 9);
        }
    }

    public void CheckAndStartGameOver()
    {
        List<int> colsInError, rowsInError;
        // Ends early if the game is already over, any cell lacks a single big number, or the grid
        // fails validation.
        if (_isGameOver || !AllCells().All(HoldsOneBigNumber)
            || !CurrentGridIsValid(out colsInError, out rowsInError))
        {
            return;
        }

        if (ApplicationModel.Mode == Mode.TimeAttack)
        {
            // In Time Attack a solved grid moves on to the next level instead of ending the game.
            StartNextTimeAttackGrid();
            return;
        }

        // The timer stops before its value is read for the record and the credit reward.
        ApplicationModel.Timer.SetActive(false);
        float time = ApplicationModel.Timer.GetCurrentTimeToDisplay();
        SaveLoad.Instance.RecordsTrySaveNewRecords(ApplicationModel.Mode, ApplicationModel.Difficulty, time);
        CreditManager.Instance.AddCredits(CreditManager.Instance.GetTotalReward(GetBaseReward(), time));
        AudioSource.PlayOneShot(ResourcesContainer.Instance.VictorySound);
        AudioSource.clip = ResourcesContainer.Instance.VictoryMusic;
        AudioSource.Play();
        ShowGameOver();
    }

    private static int GetBaseReward()
    {
        // Creation is checked first because its difficulty is not used. The default branch covers
        // Devil and any other difficulty.
        if (ApplicationModel.Mode == Mode.Creation)
        {
            return CreditManager.REWARD_CREATION;
        }
        switch (ApplicationModel.Difficulty)
        {
            case Difficulty.Easy:
                return CreditManager.REWARD_EASY;
            case Difficulty.Medium:
                return CreditManager.REWARD_MEDIUM;
            case Difficulty.Hard:
                return CreditManager.REWARD_HARD;
            default:
                return CreditManager.REWARD_DEVIL;
        }
    }

    private void StartNextTimeAttackGrid()
    {
        // The level rises and time is added before the next grid is fetched.
        ApplicationModel.TimeAttackLevel++;
        ApplicationModel.Timer.AddTime(ApplicationModel.TimeAttackTimeGainedPerLevel);
        // Cleared so this grid counts as new rather than resumed.
        ApplicationModel.GridIsResumed = false;
        CurrentGridObject = GridCacheManager.Instance.GetTimeAttackGridAndStartGeneratingNew((int)ApplicationModel.TimeAttackLevel);
        foreach (var cell in AllCells())
        {
            // The same 81 cells are reused with the new starting numbers.
            cell.ReInitialize(GetStartingNumber(cell.GetCol(), cell.GetRow()));
        }
        // Undo history is reset so it cannot reach back into the previous grid.
        MemoryActionManager.Instance.ResetMemory();
        UpdateNumberIsOverState();
    }

    private void StartTimeAttackGameOver()
    {
        ApplicationModel.Timer.SetActive(false);
        // The level score gets a share for how much of the current grid was finished, and that
        // becomes the Time Attack record.
        ApplicationModel.TimeAttackLevel += GridHelper.GetPerCentFinishedGrid(CurrentGridObject.CurrentGrid, CurrentGridObject.GridSolution);
        SaveLoad.Instance.RecordsTrySaveNewRecords(ApplicationModel.Mode, ApplicationModel.Difficulty, ApplicationModel.TimeAttackLevel);
        CreditManager.Instance.AddCredits(CreditManager.Instance.GetTotalRewardTimeAttack());
        AudioSource.PlayOneShot(ResourcesContainer.Instance.LossSound);
        ShowGameOver();
    }

    private void ShowGameOver()
    {
        // The flag is set first, so Update and CheckAndStartGameOver ignore later triggers. The
        // saved grid is removed so the ended game cannot be continued.
        _isGameOver = true;
        SaveLoad.Instance.GridRemove();
        if (ApplicationModel.RankedMode != RankedMode.None)
        {
            SocialScript.UpdateLeaderboards();
        }
        GameOverPanel.SetActive(true);
    }
}
