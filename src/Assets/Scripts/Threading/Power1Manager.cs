/*
 * Owns one validity-check thread: PreLoad starts it on a copy of the current grid, and
 * WaitLoadAndApply blocks until it finishes, then marks the error cells and freezes the others.
 * ApplyGridIsValid is static and is also used by PowerScript, Power2Manager and Power3Manager to
 * display errors.
 */
using System.Collections.Generic;

public class Power1Manager : IThreadingJobManager
{
    private Power1Thread _power1Thread;

    public Power1Manager()
    {
        _power1Thread = new Power1Thread();
        ErrorWasFound = false;
    }

    public bool ErrorWasFound { get; private set; }

    public void PreLoad()
    {
        _power1Thread.Start(GridScript.Instance.GetCurrentGridCopy());
    }

    public void WaitLoadAndApply()
    {
        // Wait
        while(!_power1Thread.IsDone)
        {
        }

        // Apply result in grid
        // Get results
        var colsInError = new List<int>();
        var rowsInError = new List<int>();
        colsInError.AddRange(_power1Thread.ColsInError);
        rowsInError.AddRange(_power1Thread.RowsInError);
        var result = _power1Thread.GridIsValid;

        // Apply
        ApplyGridIsValid(true, true, result, colsInError, rowsInError);
        ErrorWasFound = !result;
    }

    /// <summary>
    /// Same as above, but the caller picks both animations and gets the validity result back.
    /// </summary>
    public bool WaitLoadAndApply(bool showNoErrorAnimation, bool showGlobalAnimation)
    {
        // Wait
        while (!_power1Thread.IsDone)
        {
        }

        // Apply result in grid
        // Get results
        var colsInError = new List<int>();
        var rowsInError = new List<int>();
        colsInError.AddRange(_power1Thread.ColsInError);
        rowsInError.AddRange(_power1Thread.RowsInError);
        var result = _power1Thread.GridIsValid;

        // Apply
        ApplyGridIsValid(showNoErrorAnimation, showGlobalAnimation, result, colsInError, rowsInError);
        ErrorWasFound = !result;

        return result;
    }

    public static void ApplyGridIsValid(bool showNoErrorAnimation, bool showGlobalAnimation, bool isValid,
        List<int> colsInError, List<int> rowsInError)
    {
        // In Creation mode an invalid grid is reported at the selected cell only, replacing the
        // computed lists, so a cell must be selected.
        if (ApplicationModel.Mode == Mode.Creation && !isValid)
        {
            colsInError = new List<int>() { NumberScript.CurrentCell.GetCol() };
            rowsInError = new List<int>() { NumberScript.CurrentCell.GetRow() };
        }

        // Entries are pairs: colsInError[i] and rowsInError[i] name one cell, so rowsInError needs
        // at least as many entries as colsInError.
        for (int i = 0; i < colsInError.Count; i++)
        {
            GridScript.Instance.SetCellInError(colsInError[i], rowsInError[i]);
            GridScript.Instance.MinimizeCellInError(colsInError[i], rowsInError[i]);
        }

        GridScript.Instance.StartCellsInErrorAnimation(showNoErrorAnimation, showGlobalAnimation);

        // Freezes each cell whose column and row are both absent from the error lists; a single
        // error at column 2, row 5 leaves that column and row unfrozen and freezes the other 64
        // cells.
        for (int col = 0; col < 9; col++)
        {
            if (!colsInError.Contains(col))
            {
                for (int row = 0; row < 9; row++)
                {
                    if (!rowsInError.Contains(row))
                    {
                        GridScript.Instance.SetCellAsFrozen(col, row);
                    }
                }
            }
        }
    }
}
