/*
 * Waits for the Power2Thread result, then does one of two things. It either shows the cells in
 * error without the no-error animation, or applies the reduced grid, refreshes number state and
 * checks for game over. PreLoad must run first so the thread has started.
 */
using Assets;
using System.Collections.Generic;

public class Power2Manager : IThreadingJobManager
{
    private Power2Thread _power2Thread;

    public Power2Manager()
    {
        _power2Thread = new Power2Thread();
    }

    public void PreLoad()
    {
        _power2Thread.Start(GridScript.Instance.GetCurrentGridCopy());
    }

    public void WaitLoadAndApply()
    {
        // Wait
        while(!_power2Thread.IsDone)
        {
        }

        // Apply result in grid
        // Get results
        var result = _power2Thread.GridIsValid;

        // Invalid here means a cell holding a single number is in an error position.
        if (!result)
        {
            // Get results
            var colsInError = new List<int>();
            var rowsInError = new List<int>();
            colsInError.AddRange(_power2Thread.ColsInError);
            rowsInError.AddRange(_power2Thread.RowsInError);

            Power1Manager.ApplyGridIsValid(false, true, result, colsInError, rowsInError);
        }
        else
        {
            var gridObject = _power2Thread.GridReduced;

            // Apply
            GridScript.Instance.ApplyPowerReducePossibilities(gridObject);
            GridScript.Instance.UpdateNumberIsOverState();
            GridScript.Instance.CheckAndStartGameOver();
        }
    }
}
