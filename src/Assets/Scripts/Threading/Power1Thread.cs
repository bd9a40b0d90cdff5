/*
 * Runs the grid validity check off the main thread on a clone of the grid taken at Start, and
 * exposes the result and the error columns and rows once IsDone is true; the lists are reused and
 * cleared on each run.
 */
using Assets;
using System.Collections.Generic;
using UnityEngine;

public class Power1Thread : ThreadingBase
{
    public bool GridIsValid { get; private set; }
    public List<int> ColsInError { get; private set; }
    public List<int> RowsInError { get; private set; }
    ExtendedGridObject _gridObject;

    public Power1Thread()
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
        GridIsValid = GridHelper.GridIsValid(_gridObject, out colsInError, out rowsInError);
        ColsInError.Clear();
        ColsInError.AddRange(colsInError);
        RowsInError.Clear();
        RowsInError.AddRange(rowsInError);
    }
}
