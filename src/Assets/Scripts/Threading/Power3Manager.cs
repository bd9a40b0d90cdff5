/*
 * Waits for the Power3Thread result. On failure it shows the error cells; on success it copies the
 * solution's possibilities into the selected cell only, then refreshes number state and checks for
 * game over.
 */
using Assets;
using System.Collections.Generic;

public class Power3Manager : IThreadingJobManager
{
    private Power3Thread _power3Thread;

    public Power3Manager()
    {
        _power3Thread = new Power3Thread();
    }

    public void PreLoad()
    {
        // The thread starts only when a cell is selected and does not show exactly one number, the
        // same condition PowerScript checks before charging credits.
        if (NumberScript.CurrentCell != null && NumberScript.CurrentCell.GetNumbersDisplayed().Count != 1)
        {
            _power3Thread.Start(GridScript.Instance.GetCurrentGridCopy());
        }
    }

    public void WaitLoadAndApply()
    {
        // Wait
        while(!_power3Thread.IsDone)
        {
        }

        // Apply result in grid
        // Get results
        var result = _power3Thread.GridIsValid;

        if (!result)
        {
            // Get results
            var colsInError = new List<int>();
            var rowsInError = new List<int>();
            colsInError.AddRange(_power3Thread.ColsInError);
            rowsInError.AddRange(_power3Thread.RowsInError);

            Power1Manager.ApplyGridIsValid(false, true, result, colsInError, rowsInError);
        }
        else
        {
            var grid = _power3Thread.Solution;

            // Apply
            var col = NumberScript.CurrentCell.GetCol();
            var row = NumberScript.CurrentCell.GetRow();
            GridScript.Instance.ApplyCellSolution(grid[col, row].Possibilities, col, row);
            GridScript.Instance.UpdateNumberIsOverState();
            GridScript.Instance.CheckAndStartGameOver();
        }
    }
}
