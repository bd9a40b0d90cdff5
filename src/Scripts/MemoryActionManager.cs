/*
 * Records undo and redo steps for edits to grid cells in a ring of 100 slots. Each slot holds a
 * forward list that redo replays and a backward list that undo replays. Each recorded edit opens a
 * slot one past the current position and then moves the position onto it. Between
 * StartAddingMemoryActionsInBulk and StopAddingMemoryActionsInBulk, one slot instead gathers
 * several edits. Undo and redo walk the position between the oldest kept slot and the newest,
 * skipping empty slots. They hand each stored action to the Cell at its column and row while
 * UnableMemoryActionSave is set, so nothing replayed is recorded again.
 */
using System.Linq;
using System.Collections.Generic;

public class MemoryActionManager
{
    private static MemoryActionManager _instance;

    /// <summary>
    /// Backward lists by ring index; each holds the inverse actions of one slot, newest first.
    /// </summary>
    private List<MemoryActionData>[] _memoryActionsPrevious;
    /// <summary>
    /// Forward lists by ring index, in recorded order, reapplied by redo.
    /// </summary>
    private List<MemoryActionData>[] _memoryActionsNext;
    /// <summary>
    /// Slot numbers in these int fields are counters that keep growing, and GetMemorySlot maps them
    /// to array indices; this one is the newest recorded slot.
    /// </summary>
    private int _currentMaxMemorySlot;
    /// <summary>
    /// Oldest slot that can no longer be undone; undo stops just above it.
    /// </summary>
    private int _currentMinMemorySlot;
    /// <summary>
    /// Last slot whose forward actions are in effect on the grid.
    /// </summary>
    private int _currentMemorySlot;
    private const int NB_MAX_MEMORY = 100;
    /// <summary>
    /// Public, so callers can also suppress recording; while true, each recording method returns
    /// without storing anything.
    /// </summary>
    public bool UnableMemoryActionSave;
    /// <summary>
    /// True between the bulk start and stop calls; the recording methods then add into the slot
    /// already opened instead of opening and closing their own.
    /// </summary>
    private bool _addingMemoryActionInBulk;

    public MemoryActionManager()
    {
        ResetMemory();
    }

    public static MemoryActionManager Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new MemoryActionManager();
            }
            return _instance;
        }
    }

    /// <summary>
    /// Replaces both arrays, dropping all history, and sets every counter back to zero, so undo and
    /// redo have nothing to walk.
    /// </summary>
    internal void ResetMemory()
    {
        _memoryActionsNext = new List<MemoryActionData>[NB_MAX_MEMORY];
        _memoryActionsPrevious = new List<MemoryActionData>[NB_MAX_MEMORY];
        _currentMaxMemorySlot = 0;
        _currentMinMemorySlot = 0;
        _currentMemorySlot = 0;
    }

    public void StartAddingMemoryActionsInBulk()
    {
        _addingMemoryActionInBulk = true;
        StartAddingMemoryAction();
    }
    private void StartAddingMemoryAction()
    {
        // Opening a slot one past the current position makes it the newest, so any slots that redo
        // could still have reached are dropped. The fresh lists overwrite whatever that ring index
        // held, which after 100 slots is the slot numbered 100 lower.
        _currentMaxMemorySlot = _currentMemorySlot + 1;
        _memoryActionsNext[GetMemorySlot(_currentMaxMemorySlot)] = new List<MemoryActionData>();
        _memoryActionsPrevious[GetMemorySlot(_currentMaxMemorySlot)] = new List<MemoryActionData>();
    }

    public void StopAddingMemoryActionsInBulk()
    {
        _addingMemoryActionInBulk = false;
        StopAddingMemoryAction();
    }
    private void StopAddingMemoryAction()
    {
        // With max at 150, min becomes 50: slot 50 shares ring index 50 with slot 150 and was just
        // overwritten, so undo must stop above it, which leaves 100 undoable slots.
        _currentMemorySlot = _currentMaxMemorySlot;
        _currentMinMemorySlot = System.Math.Max(_currentMinMemorySlot, _currentMaxMemorySlot - NB_MAX_MEMORY);
    }


    internal void CurrentGridAddNumberToCell(int x, int y, int number, bool isMaximized)
    {
        if (!UnableMemoryActionSave)
        {
            if (!_addingMemoryActionInBulk)
            {
                StartAddingMemoryAction();
            }
            // Two separate one-number lists keep the forward and backward records from sharing a
            // list instance.
            var numbers1 = new List<int>() { number };
            var numbers2 = new List<int>() { number };
            var actionSetData = new MemoryActionData(isMaximized ? GridAction.AddMaxi : GridAction.AddMini, x, y, numbers1);
            var actionRemoveData = new MemoryActionData(GridAction.Remove, x, y, numbers2);

            _memoryActionsNext[GetMemorySlot(_currentMaxMemorySlot)].Add(actionSetData);
            // Inserting at the front keeps the backward list in reverse order. In a bulk slot that
            // adds 3 to cell A and then removes 5 from cell B, undo first re-adds 5 to B and then
            // removes 3 from A.
            _memoryActionsPrevious[GetMemorySlot(_currentMaxMemorySlot)].Insert(0, actionRemoveData);

            if (!_addingMemoryActionInBulk)
            {
                StopAddingMemoryAction();
            }
        }
    }

    internal void CurrentGridClearCell(int x, int y, List<int> numbers, bool wasMaximized)
    {
        if (!UnableMemoryActionSave)
        {
            if (!_addingMemoryActionInBulk)
            {
                StartAddingMemoryAction();
            }

            // The cleared numbers are copied, so later changes to the caller's list do not alter
            // what undo restores; redo replays a Clear with an empty list.
            List<int> emptyList = new List<int>();
            List<int> numbersList = new List<int>();
            numbersList.AddRange(numbers);

            MemoryActionData actionClearData = new MemoryActionData(GridAction.Clear, x, y, emptyList);
            // Undo restores the cell's whole former list with a Replace action, as maxi or mini
            // according to wasMaximized.
            MemoryActionData actionSetAllData = new MemoryActionData(wasMaximized ? GridAction.ReplaceMaxi : GridAction.ReplaceMini, x, y, numbersList);

            _memoryActionsNext[GetMemorySlot(_currentMaxMemorySlot)].Add(actionClearData);
            _memoryActionsPrevious[GetMemorySlot(_currentMaxMemorySlot)].Insert(0, actionSetAllData);

            if (!_addingMemoryActionInBulk)
            {
                StopAddingMemoryAction();
            }
        }
    }
    internal void CurrentGridRemoveNumberToCell(int x, int y, int number, bool wasMaximized)
    {
        if (!UnableMemoryActionSave)
        {
            if (!_addingMemoryActionInBulk)
            {
                StartAddingMemoryAction();
            }
            var numbers1 = new List<int>() { number };
            var numbers2 = new List<int>() { number };
            var actionRemoveData = new MemoryActionData(GridAction.Remove, x, y, numbers1);
            // Undo puts the removed number back as maxi or mini, depending on how it was shown
            // before removal.
            var actionSetData = new MemoryActionData(wasMaximized ? GridAction.AddMaxi : GridAction.AddMini, x, y, numbers2);
            _memoryActionsNext[GetMemorySlot(_currentMaxMemorySlot)].Add(actionRemoveData);
            _memoryActionsPrevious[GetMemorySlot(_currentMaxMemorySlot)].Insert(0, actionSetData);

            if (!_addingMemoryActionInBulk)
            {
                StopAddingMemoryAction();
            }

        }
    }


    public void CurrentGridUndo(Cell[,] cellGrid)
    {
        // Empty slots, such as a bulk start and stop with no edit between them, are stepped over;
        // if only empty slots lie above min, current drops to min and nothing is undone.
        while ((_currentMemorySlot > _currentMinMemorySlot) && !_memoryActionsPrevious[GetMemorySlot(_currentMemorySlot)].Any())
        {
            _currentMemorySlot--;
        }

        if (_currentMemorySlot > _currentMinMemorySlot)
        {
            CurrentGridUndoEffective(cellGrid);
        }
    }

    private void CurrentGridUndoEffective(Cell[,] cellGrid)
    {
        UnableMemoryActionSave = true;

        // Undo applies the slot at the current position and only then moves below it, mirroring
        // redo's step-up-then-apply order.
        foreach (var action in _memoryActionsPrevious[GetMemorySlot(_currentMemorySlot)])
        {
            cellGrid[action.Col, action.Row].HandleMemoryAction(action);
        }

        UnableMemoryActionSave = false;

        // Moving from 7 to 6 here makes the next undo revert slot 6, while redo can reapply slot
        // 7.
        if ((_currentMemorySlot > 0) && (_currentMaxMemorySlot - _currentMemorySlot < NB_MAX_MEMORY))
        {
            _currentMemorySlot--;
        }
    }

    public void CurrentGridRedo(Cell[,] cellGrid)
    {
        // Emptiness is tested on the backward list of the next slot. Every recording method adds
        // one entry for the same cell to each list of a slot, and removal goes by cell, so both
        // lists of a slot are empty or non-empty together.
        while ((_currentMemorySlot < _currentMaxMemorySlot) && !_memoryActionsPrevious[GetMemorySlot(_currentMemorySlot + 1)].Any())
        {
            _currentMemorySlot++;
        }

        if (_currentMemorySlot < _currentMaxMemorySlot)
        {
            CurrentGridRedoEffective(cellGrid);
        }
    }

    private void CurrentGridRedoEffective(Cell[,] cellGrid)
    {
        // Redo steps up first and then applies that slot's forward list, so current again names
        // the last applied slot.
        _currentMemorySlot++;
        UnableMemoryActionSave = true;

        foreach (var action in _memoryActionsNext[GetMemorySlot(_currentMemorySlot)])
        {
            cellGrid[action.Col, action.Row].HandleMemoryAction(action);
        }

        UnableMemoryActionSave = false;
    }

    private static int GetMemorySlot(int searchedSlot)
    {
        // The extra add and second modulo keep negative numbers in range: 250 maps to 50, and -1
        // maps to 99.
        return ((searchedSlot % NB_MAX_MEMORY) + NB_MAX_MEMORY) % NB_MAX_MEMORY;
    }

    public void RemoveCellFromActionList(int col, int row)
    {
        // Scans all 100 ring entries, including slots outside min..max, and removes every action
        // on the given cell from both lists; entries never opened are still null and are skipped.
        for (var i = 0; i < NB_MAX_MEMORY; i++)
        {
            if (_memoryActionsNext[i] != null)
            {
                int j = 0;
                while (j < _memoryActionsNext[i].Count)
                {
                    if ((_memoryActionsNext[i][j].Col == col) && (_memoryActionsNext[i][j].Row == row))
                    {
                        // j is not advanced after a removal, because RemoveAt shifts the next item
                        // into index j.
                        _memoryActionsNext[i].RemoveAt(j);
                    }
                    else
                    {
                        j++;
                    }
                }
            }

            if (_memoryActionsPrevious[i] != null)
            {
                int j = 0;
                while (j < _memoryActionsPrevious[i].Count)
                {
                    if ((_memoryActionsPrevious[i][j].Col == col) && (_memoryActionsPrevious[i][j].Row == row))
                    {
                        _memoryActionsPrevious[i].RemoveAt(j);
                    }
                    else
                    {
                        j++;
                    }
                }
            }
        }
    }
}
