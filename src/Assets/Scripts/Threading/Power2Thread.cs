using Assets;
using System.Collections.Generic;
using UnityEngine;

public class Power2Thread : ThreadingBase
{
    
    public bool GridIsValid { get; private set; }
    public List<int> ColsInError { get; private set; }
    public List<int> RowsInError { get; private set; }
    public GridObject GridReduced { get; private set; }
    ExtendedGridObject _gridObject;

    public Power2Thread()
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
        bool result = GridHelper.GridIsValid(_gridObject, out colsInError, out rowsInError);

        // Grid is true if there isnt an error or if there is not a cell with one number left
        GridIsValid = true;
        ColsInError.Clear();
        RowsInError.Clear();

        // if is valid by GridIsValid, then it is still possible to have cells with one possibility
        if (!result)
        {
            // exist if there is an cell with one number left
            for (int i = 0; i < colsInError.Count; i++)
            {
                if (_gridObject.CurrentGrid[colsInError[i], rowsInError[i]].Count == 1)
                {
                    GridIsValid = false;
                    ColsInError.AddRange(colsInError);
                    RowsInError.AddRange(rowsInError);
                    break;
                }
            }
        }

        // Reduction runs on a copy from GetCurrentGridForAlgos, and only when the grid is valid.
        // Otherwise GridReduced keeps its previous value.
        if (GridIsValid)
        {
            // reduce
            GridReduced = _gridObject.GetCurrentGridForAlgos();
            GridHelper.ReducePossibilities(GridReduced);
        }
    }
}
