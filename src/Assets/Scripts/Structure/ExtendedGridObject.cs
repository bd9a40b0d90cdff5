/*
 * Bundles a game's state for saving and cloning: the player's grid, the solution grid, mode,
 * difficulty, a 9×9 flag grid and the two timer values. GetCurrentGridForAlgos derives a working
 * grid from the player's grid in which only single-candidate cells with a set flag keep their
 * value. Every other cell in that grid is reopened to all nine candidates.
 */
using Assets;
using System;
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class ExtendedGridObject
{
    /// <summary>
    /// Copies of the Timer's elapsed time and budget, stored through SetGameTimeForSave.
    /// </summary>
    private float _elapsedGameTime;
    private float _timeToSubstract;

    /// <summary>
    /// The flag grid starts as 9 rows of 9 false values.
    /// </summary>
    public ExtendedGridObject()
    {
        CurrentGridOneNumberMaximized = new List<List<bool>>();
        for (int i = 0; i < 9; i++)
        {
            List<bool> row = new List<bool>();
            for (int j = 0; j < 9; j++)
            {
                row.Add(false);
            }
            CurrentGridOneNumberMaximized.Add(row);
        }
    }

    public GridObject CurrentGrid
    {
        get;set;
    }

    public List<List<bool>> CurrentGridOneNumberMaximized
    {
        get;set;
    }

    public GridObject GridSolution
    {
        get;set;
    }

    public Mode Mode
    {
        get; set;
    }

    public Difficulty Difficulty
    {
        get; set;
    }

    public void SetGameTimeForSave(float elapsedGameTime, float timeToSubstract)
    {
        _elapsedGameTime = elapsedGameTime;
        _timeToSubstract = timeToSubstract;
    }

    public float GetGameTimeFromSave()
    {
        return _elapsedGameTime;
    }

    public float GetTimeToSubstractFromSave()
    {
        return _timeToSubstract;
    }

    private List<List<bool>> CloneCurrentGridOneNumberMaximized()
    {
        List<List<bool>> clone = new List<List<bool>>();
        for(int i=0; i<9; ++i)
        {
            List<bool> row = new List<bool>();
            for (int j = 0; j < 9; ++j)
            {
                row.Add(CurrentGridOneNumberMaximized[i][j]);
            }
            clone.Add(row);
        }
        return clone;
    }

    internal ExtendedGridObject Clone()
    {
        // The flag grid is copied row by row into new lists; both grids go through their own
        // Clone, and the timer values are copied.
        ExtendedGridObject cloneGrid = new ExtendedGridObject
        {
            CurrentGrid = CurrentGrid.Clone(),
            CurrentGridOneNumberMaximized = CloneCurrentGridOneNumberMaximized(),
            GridSolution = GridSolution.Clone(),
            Mode = Mode,
            Difficulty = Difficulty,
            _elapsedGameTime = _elapsedGameTime,
            _timeToSubstract = _timeToSubstract
        };
        return cloneGrid;
    }

    public GridObject GetCurrentGridForAlgos()
    {
        GridObject algoGrid = CurrentGrid.Clone();
        for (int i = 0; i < 9; ++i)
        {
            for (int j = 0; j < 9; ++j)
            {
                // A cell keeps its value only when it has exactly one candidate and its flag is
                // true; e.g. a single 4 with a false flag is reset to 1–9.
                if(algoGrid[i,j].Count != 1 || (algoGrid[i, j].Count == 1 && CurrentGridOneNumberMaximized[i][j] == false))
                    algoGrid[i, j].ResetPossibilities();
            }
        }
        return algoGrid;
    }

    /// <summary>
    /// Update the starting cells of the CurrentGrid based on the frozenCells supplied.
    /// </summary>
    /// <param name="cells"></param>
    internal void UpdateStartingCellsFromFrozenCells(Cell[,] cells)
    {
        for(int i = 0; i < 9; ++i)
        {
            for(int j = 0; j < 9; ++j)
            {
                // Frozen cells become starting cells; other cells keep whatever starting status
                // they already had.
                if(cells[i,j].IsFrozenCell())
                {
                    CurrentGrid[i, j].SetAsStartingCell();
                }
            }
        }
    }
}
