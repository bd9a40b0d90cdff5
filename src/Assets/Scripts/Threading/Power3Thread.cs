/*
 * Background job that tries to solve a clone of the current grid. A found solution counts as valid
 * and is stored in Solution; otherwise the validity check fills in the error columns and rows.
 */
using Assets;
using System.Collections.Generic;
using UnityEngine;

public class Power3Thread : ThreadingBase
{
    public bool GridIsValid { get; private set; }
    public List<int> ColsInError { get; private set; }
    public List<int> RowsInError { get; private set; }
    public GridObject Solution { get; private set; }
    ExtendedGridObject _gridObject;

    public Power3Thread()
    {
        ColsInError = new List<int>();
        RowsInError = new List<int>();
    }

    public void Start(ExtendedGridObject gridObject)
    {
        // memory need, do after
        _gridObject = gridObject.Clone();

        Start();
    }

    protected override void ThreadFunction()
    {
        List<int> colsInError = null;
        List<int> rowsInError = null;
        GridObject solution;
        // Cleared at the start of each run so the reused lists hold only this run's errors; on the
        // solved path they stay empty.
        ColsInError.Clear();
        RowsInError.Clear();

        // is we find a solution, no need to check if if the grid is valid
        if (GridHelper.TryFindSolutionFromGameGrid(_gridObject.CurrentGrid.Clone(), out solution))
        {
            GridIsValid = true;
            Solution = solution;
        }
        else
        {
            GridIsValid = GridHelper.GridIsValid(_gridObject, out colsInError, out rowsInError);
            ColsInError.AddRange(colsInError);
            RowsInError.AddRange(rowsInError);
        }
    }
}
