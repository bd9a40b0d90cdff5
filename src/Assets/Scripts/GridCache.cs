/*
 * Serializable holder of generated grids in one list per difficulty: Easy, Medium, Hard and Devil.
 * The constructor creates each list, so a new instance starts with empty lists rather than nulls.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class GridCache
{
    public GridCache()
    {
        EasyGrids = new List<ExtendedGridObject>();
        MediumGrids = new List<ExtendedGridObject>();
        HardGrids = new List<ExtendedGridObject>();
        DevilGrids = new List<ExtendedGridObject>();
    }

    public List<ExtendedGridObject> EasyGrids { get; set; }

    public List<ExtendedGridObject> MediumGrids { get; set; }

    public List<ExtendedGridObject> HardGrids { get; set; }

    public List<ExtendedGridObject> DevilGrids { get; set; }
}
