/*
 * Builds 9x9 Sudoku grids for the game: fixed layouts, randomly generated grids for the normal,
 * time-attack and creation modes, and a backtracking solver. Generation starts from a new
 * GridObject wrapped in a GridObjectVersionned, which keeps a stack of grid versions. The search
 * repeatedly picks a cell, fixes one of its possibilities, and propagates that value through
 * GridHelper, stepping back a version when propagation fails. Its cells marked as starting cells
 * are then counted and topped up. For Devil difficulty, the grid is instead reduced by testing
 * which sets of starting cells can be reset without the solver finding another filling. The grid
 * and a solution grid are finally packed into an ExtendedGridObject.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets;

public static class Grid
{
    /// <summary>
    /// Each Init call passes a row index from 0 to 8 followed by nine values, so this layout fills
    /// every row with the digits 1 to 9.
    /// </summary>
    public static GridObject InitializeGrid(int p)
    {
        GridObject gridObject = new GridObject();
        gridObject.Init(0, 7, 1, 4, 6, 5, 8, 2, 9, 3);
        gridObject.Init(1, 2, 8, 9, 7, 1, 3, 5, 4, 6);
        gridObject.Init(2, 5, 6, 3, 2, 9, 4, 8, 1, 7);

        gridObject.Init(3, 1, 4, 2, 3, 8, 6, 9, 7, 5);
        gridObject.Init(4, 3, 9, 6, 5, 7, 1, 4, 2, 8);
        gridObject.Init(5, 8, 7, 5, 9, 4, 2, 3, 6, 1);

        gridObject.Init(6, 6, 5, 7, 4, 3, 9, 1, 8, 2);
        gridObject.Init(7, 4, 2, 1, 8, 6, 5, 7, 3, 9);
        gridObject.Init(8, 9, 3, 8, 1, 2, 7, 6, 5, 4);

        return gridObject;
    }

    /// <summary>
    /// Fixed layouts that mix digits with zeros, given row by row through Init with an explicit row
    /// index.
    /// </summary>
    public static GridObject InitializeGrid2()
    {
        GridObject gridObject = new GridObject();
        gridObject.Init(0, 5, 0, 0, 0, 4, 3, 0, 0, 0);
        gridObject.Init(1, 0, 0, 0, 0, 0, 0, 0, 3, 0);
        gridObject.Init(2, 8, 0, 0, 0, 0, 0, 5, 6, 0);

        gridObject.Init(3, 0, 4, 3, 0, 0, 8, 0, 0, 2);
        gridObject.Init(4, 0, 0, 1, 7, 0, 0, 0, 0, 8);
        gridObject.Init(5, 0, 0, 0, 2, 1, 9, 0, 0, 4);

        gridObject.Init(6, 0, 0, 0, 9, 5, 2, 0, 0, 0);
        gridObject.Init(7, 0, 0, 0, 0, 0, 0, 7, 1, 3);
        gridObject.Init(8, 4, 6, 0, 0, 0, 0, 0, 0, 0);

        return gridObject;
    }

    public static GridObject InitializeGrid3()
    {
        GridObject gridObject = new GridObject();
        gridObject.Init(0, 0, 0, 0, 5, 0, 0, 0, 4, 0);
        gridObject.Init(1, 0, 0, 0, 0, 0, 2, 6, 7, 0);
        gridObject.Init(2, 3, 4, 6, 0, 0, 9, 0, 0, 0);

        gridObject.Init(3, 6, 0, 0, 0, 0, 4, 3, 5, 9);
        gridObject.Init(4, 8, 5, 0, 0, 3, 0, 0, 0, 4);
        gridObject.Init(5, 0, 0, 0, 1, 0, 0, 8, 0, 0);

        gridObject.Init(6, 0, 0, 0, 9, 4, 0, 0, 0, 5);
        gridObject.Init(7, 0, 2, 1, 0, 0, 0, 0, 6, 0);
        gridObject.Init(8, 0, 0, 4, 0, 2, 8, 0, 0, 0);

        return gridObject;
    }

    public static GridObject InitializeGrid4()
    {
        GridObject gridObject = new GridObject();
        gridObject.Init(0, 3, 0, 0, 0, 0, 0, 0, 0, 4);
        gridObject.Init(1, 0, 0, 1, 0, 0, 6, 2, 0, 0);
        gridObject.Init(2, 0, 0, 9, 0, 0, 0, 8, 3, 1);

        gridObject.Init(3, 1, 2, 3, 8, 0, 0, 0, 7, 5);
        gridObject.Init(4, 5, 0, 0, 3, 7, 0, 0, 9, 2);
        gridObject.Init(5, 7, 0, 0, 4, 2, 0, 0, 0, 0);

        gridObject.Init(6, 0, 3, 7, 0, 0, 0, 0, 2, 9);
        gridObject.Init(7, 0, 5, 0, 0, 9, 0, 0, 0, 3);
        gridObject.Init(8, 0, 0, 0, 0, 4, 0, 0, 0, 0);

        return gridObject;
    }

    /// <summary>
    /// Unlike Init, InitByAddingRow receives no row index, so the nine calls here rely on their
    /// order to place each row.
    /// </summary>
    public static GridObject InitializeGridVeryHardOne()
    {
        GridObject gridObject = new GridObject();
        gridObject.InitByAddingRow(0,6, 0, 0,0, 2, 7,0,0);
        gridObject.InitByAddingRow(0, 0, 9, 7, 4, 0, 0, 0, 0);
        gridObject.InitByAddingRow(0, 0, 0, 0, 0, 0, 3, 1, 0);

        gridObject.InitByAddingRow(0, 2, 0, 0, 0, 0, 0, 5, 0);
        gridObject.InitByAddingRow(0,0, 0, 0, 9, 6, 0, 0,0);
        gridObject.InitByAddingRow(7,0, 0,0, 0, 0, 0,0, 4);

        gridObject.InitByAddingRow(2, 0, 0, 0, 0, 0, 8, 0, 3);
        gridObject.InitByAddingRow(0, 0, 8, 0, 0, 7, 5, 0, 0);
        gridObject.InitByAddingRow(9, 1, 0, 2, 0, 0, 0, 0, 0);

        return gridObject;
    }

    public static GridObject InitializeGridHardOneWannaBeButFailed()
    {
        GridObject gridObject = new GridObject();
        gridObject.InitByAddingRow(0, 0, 0, 0, 1, 0, 0,3,8);
        gridObject.InitByAddingRow(1, 0, 0, 0, 0, 8, 0, 2, 0);
        gridObject.InitByAddingRow(3, 0, 0, 2, 0, 0, 0,5,0);

        gridObject.InitByAddingRow(8, 0, 0, 0, 0, 0, 9, 0, 0);
        gridObject.InitByAddingRow(0, 0, 3, 5, 0, 0, 0, 0, 0);
        gridObject.InitByAddingRow(0,0, 6, 0,0,0,0,0,0);

        gridObject.InitByAddingRow(0,0,5,3,4,0,0, 0,0);
        gridObject.InitByAddingRow(0, 0, 0, 0, 6, 0, 0, 0, 0);
        gridObject.InitByAddingRow(2, 9, 0, 0,0, 0, 1,0, 0);

        return gridObject;
    }

    public static GridObject InitializeBugPossibilities()
    {
        GridObject gridObject = new GridObject();
        gridObject.InitByAddingRow(4, 0, 3, 7, 0, 0, 0, 0, 0);
        gridObject.InitByAddingRow(8, 0, 0, 0, 0, 0, 0, 2, 5);
        gridObject.InitByAddingRow(0, 5, 0, 0, 8, 0, 0, 0, 0);

        gridObject.InitByAddingRow(0, 0, 7, 3, 0, 5, 0, 0, 0);
        gridObject.InitByAddingRow(2, 0, 0, 0, 0, 0, 0, 0, 7);
        gridObject.InitByAddingRow(0, 0, 0, 0, 7, 0, 4, 0, 9);

        gridObject.InitByAddingRow(5, 4, 0, 0, 0, 6, 0, 0, 1);
        gridObject.InitByAddingRow(0, 0, 2, 0, 0, 8, 0, 0, 0);
        gridObject.InitByAddingRow(0, 0, 0, 0, 0, 0, 0, 9, 0);


        return gridObject;
    }

    /// <summary>
    /// Runs a full random generation and keeps the last version in the versioned grid, the state
    /// the search ended on.
    /// </summary>
    private static GridObject CreateRandomGrid()
    {
        GridObjectVersionned grids = FindSolution();
        return grids.Last();
    }

    /// <summary>
    /// Random depth-first search with backtracking over versions. Each pass reads the cell at (i,
    /// j). If the cell has possibilities, it fixes one and propagates. On failure it steps back and
    /// drops that number from the cell. On success it moves to the next cell the versioned grid
    /// points at. If the cell has no possibilities, TryHandleError decides whether the search can
    /// continue.
    /// </summary>
    private static GridObjectVersionned FindSolution()
    {
        GridObject currentGrid = new GridObject(true);
        GridObjectVersionned grids = new GridObjectVersionned();
        grids.Add(currentGrid, true);

        grids.ChooseNextXAndY();

        // When ChooseNextXAndY selects no cell there is nothing to fix, and the single starting
        // version is returned as it is.
        if (!grids.ChosenX.Any())
            return grids;

        System.Random rnd = new System.Random();

        // endSearch is never set to false here, so the loop ends only through its break
        // statements.
        bool endSearch = true;

        int i = grids.ChosenX[0];
        int j = grids.ChosenY[0];

        while (endSearch)
        {
            // An empty possibility list means earlier choices left this cell with no value; that
            // case goes to TryHandleError in the else branch.
            if (grids.Current[i][j].Count >= 1)
            {
                int chosenNumber;

                // A single possibility is taken directly; otherwise Next(0, Count) picks an index
                // uniformly with an exclusive upper bound, so possibilities {2, 5, 8} give index
                // 0, 1 or 2.
                if (grids.Current[i][j].Count == 1)
                    chosenNumber = grids.Current[i][j][0];
                else
                    chosenNumber = grids.Current[i][j][rnd.Next(0, grids.Current[i][j].Count)];

                grids.ChosenNumber.Add(chosenNumber);

                // The version is recorded before the cell is collapsed and propagated, so that a
                // failed propagation can step back with TryGoingBackOneVersion.
                grids.Add(grids.Current, true);
                grids.IncreaseVersionNumber(); // Each chosen number will create a different version of grid, so we need to keep a record of which number we chose for each version

                // The cell is reduced to the chosen number and marked as a starting cell, which is
                // what GetNumberOfStartingCells later counts when difficulties are applied.
                grids.Current[i][j].Clear();
                grids.Current[i][j].Add(chosenNumber);
                grids.Current[i][j].SetAsStartingCell();

                // On failure the choice is undone. The search steps back one version and removes
                // the number from this cell, so the next pass over the same cell chooses among the
                // remaining possibilities.
                if (!GridHelper.EraseNumberFromRowsColsBlocksRecursiveAndFindUniquePossibility(grids.Current, chosenNumber, i, j))
                {
                    grids.TryGoingBackOneVersion();
                    grids.Current[i][j].Remove(chosenNumber);
                }
                else
                {
                    // Once the currently chosen cells are used up, a new batch is picked by
                    // possibility; when none is found the loop stops.
                    if (grids.VersionIsAtChosenMax())
                    {
                        grids.StopErrorStatus();
                        bool foundNextChosenNumbers = grids.ChooseNextXAndYByPossibility();
                        if (!foundNextChosenNumbers)
                        {
                            break;
                        }
                    }
                    i = grids.CurrentChosenX;
                    j = grids.CurrentChosenY;
                }
            }
            else
            {
                // If the error cannot be handled, the search stops and the versions reached so far
                // are returned.
                if (!grids.TryHandleError())
                    break;
            }
        }

        return grids;
    }

    /// <summary>
    /// Prepares a solver run that starts from the given cells. Each cell is reset with
    /// ResetPossibilitiesWithoutCurrentNumber and queued with ChooseNextXAndY in list order; cellsX
    /// and cellsY are parallel lists. Propagation from the starting cells runs first, and a failure
    /// there returns false with a null result. A true result means the solver filled every cell,
    /// which ReduceGridRecursive treats as the set not being removable.
    /// </summary>
    private static bool TryFindOtherSolutionInCell(GridObject creationGrid, List<int> cellsX, List<int> cellsY, out GridObjectVersionned gridSolution)
    {
        GridObjectVersionned grids = new GridObjectVersionned();
        grids.Add(creationGrid, true);

        for (int i = 0; i < cellsX.Count; i++)
        {
            grids.Current[cellsX[i], cellsY[i]].ResetPossibilitiesWithoutCurrentNumber();
            grids.ChooseNextXAndY(cellsX[i], cellsY[i]);
        }

        if (!GridHelper.EraseFromStartingCells(grids.Current))
        {
            gridSolution = null;
            return false;
        }

        return TryFindSolutionWithFirstChosenNumbers(out gridSolution, grids);
    }

    /// <summary>
    /// Same search loop as FindSolution, but it reports an outcome. It returns false when stepping
    /// back or handling an error fails, or after the iteration cap. It returns true only when no
    /// further cell can be chosen and every one of the 81 cells holds exactly one value. Callers
    /// must have queued at least one chosen cell, because ChosenX[0] and ChosenY[0] are read
    /// directly.
    /// </summary>
    private static bool TryFindSolutionWithFirstChosenNumbers(out GridObjectVersionned gridSolution, GridObjectVersionned creationGridWithChosenNumbers)
    {
        int iteration = 0;

        System.Random rnd = new System.Random();

        bool endSearch = true;
        bool result = false;

        int i = creationGridWithChosenNumbers.ChosenX[0];
        int j = creationGridWithChosenNumbers.ChosenY[0];

        while (endSearch)
        {
            iteration++;

            if (creationGridWithChosenNumbers.Current[i][j].Count >= 1)
            {
                int chosenNumber;

                if (creationGridWithChosenNumbers.Current[i][j].Count == 1)
                    chosenNumber = creationGridWithChosenNumbers.Current[i][j][0];
                else
                    chosenNumber = creationGridWithChosenNumbers.Current[i][j][rnd.Next(0, creationGridWithChosenNumbers.Current[i][j].Count)];

                creationGridWithChosenNumbers.ChosenNumber.Add(chosenNumber);

                creationGridWithChosenNumbers.Add(creationGridWithChosenNumbers.Current, true);
                creationGridWithChosenNumbers.IncreaseVersionNumber(); // Each chosen number will create a different version of grid, so we need to keep a record of which number we chose for each version

                creationGridWithChosenNumbers.Current[i][j].Clear();
                creationGridWithChosenNumbers.Current[i][j].Add(chosenNumber);
                creationGridWithChosenNumbers.Current[i][j].SetAsStartingCell();

                if (!GridHelper.EraseNumberFromRowsColsBlocksRecursiveAndFindUniquePossibility(creationGridWithChosenNumbers.Current, chosenNumber, i, j))
                {

                    // Unlike FindSolution, running out of versions to step back to ends the search
                    // with a false result.
                    if (!creationGridWithChosenNumbers.TryGoingBackOneVersion())
                    {
                        result = false;
                        endSearch = false;
                        break;
                    }
                   
                    creationGridWithChosenNumbers.Current[i][j].Remove(chosenNumber);                 
                }

                else
                {
                    if (creationGridWithChosenNumbers.VersionIsAtChosenMax())
                    {
                        creationGridWithChosenNumbers.StopErrorStatus();
                        bool foundNextChosenNumbers = creationGridWithChosenNumbers.ChooseNextXAndYByPossibility();
                        if (!foundNextChosenNumbers)
                        {
                            result = true;
                            // Completeness check. The inner break leaves only the column loop, but
                            // result is never set back to true, so a single cell without exactly
                            // one value makes the run fail.
                            for (int k = 0; k < 9; k++)
                            {
                                for (int l = 0; l < 9; l++)
                                {
                                    if (creationGridWithChosenNumbers.Current[k, l].Count != 1)
                                    {
                                        result = false;
                                        endSearch = false;
                                        break;
                                    }
                                }
                            }
                            break;
                            
                        }

         
                    }
                    i = creationGridWithChosenNumbers.CurrentChosenX;
                    j = creationGridWithChosenNumbers.CurrentChosenY;
                }
            }
            else
            {
                if (!creationGridWithChosenNumbers.TryHandleError())
                {
                    result = false;
                    endSearch = false;
                    break;
                }
                    

                // The cap is only checked on the error path. After more than 500 passes the loop
                // stops with result still false.
                if (iteration > 500)
                    break;
            }
              
        }

        // The versioned grid is handed back even when result is false, so callers must check the
        // returned bool before using it.
        gridSolution = creationGridWithChosenNumbers;
        return result;
    }

    /// <summary>
    /// Wraps each starting cell into its own one-cell set, using parallel X and Y lists, and starts
    /// the reduction at iteration 0, which tests single cells.
    /// </summary>
    private static GridObject ReduceGrid(List<int> startingCellsX, List<int> startingCellsY, GridObject newGrid)
    {
        List<List<int>> cellsSetsX = new List<List<int>>();
        List<List<int>> cellsSetsY = new List<List<int>>();

        for (int i = 0; i < startingCellsX.Count; i++)
        {
            List<int> tempX = new List<int>();
            List<int> tempY = new List<int>();
            tempX.Add(startingCellsX[i]);
            tempY.Add(startingCellsY[i]);
            cellsSetsX.Add(tempX);
            cellsSetsY.Add(tempY);
        }

        return ReduceGridRecursive(cellsSetsX, cellsSetsY, 0, newGrid);
       
    }

    /// <summary>
    /// Searches level by level for the largest set of starting cells that can be reset. Iteration 0
    /// tests the given single cells. Iteration 1 builds every pair from the cells that survived.
    /// Later iterations grow each surviving set by one cell taken from another set. A set is valid
    /// when TryFindOtherSolutionInCell fails on a clone where its cells are reset. gridToReduce
    /// itself is only cloned, never changed.
    /// </summary>
    private static GridObject ReduceGridRecursive(List<List<int>> startingCellsX, List<List<int>> startingCellsY, int iteration, GridObject gridToReduce)
    {
        List<List<int>> cellsSetsX = new List<List<int>>();
        List<List<int>> cellsSetsY = new List<List<int>>();

        if (iteration < 1)
        {
            cellsSetsX = startingCellsX;
            cellsSetsY = startingCellsY;
        }
        else if (iteration == 1)
        {
            // All cells from the surviving sets are merged into one list without duplicates, so
            // pairs are built from every cell that was individually removable.
            List<List<int>> uniqueCellsX = new List<List<int>>();
            List<List<int>> uniqueCellsY = new List<List<int>>();

            uniqueCellsX.Add(new List<int>());
            uniqueCellsY.Add(new List<int>());


       
            for (int i = 0; i < startingCellsX.Count; i++)
            {
                for (int j = 0; j < startingCellsX[i].Count; j++)
                {
                    bool isPresent = true;
                    for (int k = 0; k < uniqueCellsX[0].Count; k++)
                    {
                        if (uniqueCellsX[0][k] == startingCellsX[i][j] && uniqueCellsY[0][k] == startingCellsY[i][j])
                        {
                            isPresent = false;
                            break;
                        }
                    }

                    if (isPresent)
                    {
                        uniqueCellsX[0].Add(startingCellsX[i][j]);
                        uniqueCellsY[0].Add(startingCellsY[i][j]);
                    }
                }
            }
        

            for (int i = 0; i < uniqueCellsX.Count; i++)
            {
                List<List<int>> tempX = new List<List<int>>();
                List<List<int>> tempY = new List<List<int>>();

                // With iteration 1, GetSetsRecursive returns every pair in index order; cells a,
                // b, c give ab, ac and bc.
                GetSetsRecursive(uniqueCellsX[i], uniqueCellsY[i], tempX, tempY, iteration);

                cellsSetsX.AddRange(tempX);
                cellsSetsY.AddRange(tempY);
            }
            
        }
        else
        {

            List<List<int>> joinedSetsX = new List<List<int>>();
            List<List<int>> joinedSetsY = new List<List<int>>();
            List<List<int>> splitters = new List<List<int>>();

 
            // For each earlier set j, the loop counts the cells of set j that set i lacks. When
            // exactly one is missing, that cell is joined into a copy of set i, giving a set one
            // cell larger.
            for (int i = 0; i < startingCellsX.Count; i++)
            {
                for (int j = 0; j < i; j++)
                {

                    int difference = 0;
                    int differenceX = 0;
                    int differenceY = 0;

                    //check difference
                    for (int k = 0; k < startingCellsX[j].Count; k++)
                    {
                        bool isEqual = false;

                        for (int l = 0; l < startingCellsX[i].Count; l++)
                        {
                            if (startingCellsX[j][k] == startingCellsX[i][l] && startingCellsY[j][k] == startingCellsY[i][l])
                            {
                                isEqual = true;
                                break;
                            }
                        }

                        if (!isEqual)
                        {
                            difference++;
                            if (difference == 1)
                            {
                                differenceX = startingCellsX[j][k];
                                differenceY = startingCellsY[j][k];
                            }
                            else if (difference > 1)
                            {
                                break;
                            }
                        }

                    }

                    if (difference == 1)
                    {
                        List<int> joinedListX = new List<int>();
                        List<int> joinedListY = new List<int>();

                        joinedListX.AddRange(startingCellsX[i]);
                        joinedListY.AddRange(startingCellsY[i]);

                        // The extra cell is inserted in order of GridHelper.GetGridPosition, so
                        // the same combination reached from different pairs produces identical
                        // lists that the duplicate check below can match element by element.
                        int key = GridHelper.GetGridPosition(differenceX, differenceY);
                      bool positionFound = false;
                        for (int k = 0; k < startingCellsX[i].Count; k++)
                        {
                            int keyJoinedList = GridHelper.GetGridPosition(startingCellsX[i][k], startingCellsY[i][k]);

                            if (key < keyJoinedList)
                            {
                                positionFound = true;
                                joinedListX.Insert(k, differenceX);
                                joinedListY.Insert(k, differenceY);
                                break;
                            }
                        }

                        if (!positionFound)
                        {
                            joinedListX.Add(differenceX);
                            joinedListY.Add(differenceY);
                        }


                        bool joinedListIsEqual = false;
                        for (int k = 0; k < joinedSetsX.Count; k++)
                        {
                            bool valueAreEqual = true;
                            for (int l = 0; l < joinedSetsX[k].Count; l++)
                            {
                                if (joinedSetsX[k][l] != joinedListX[l] || joinedSetsY[k][l] != joinedListY[l])
                                {
                                    valueAreEqual = false;
                                }
                            }
                            if (valueAreEqual)
                            {
                                joinedListIsEqual = true;
                                // For a joined set seen again, splitters records each further
                                // index i that rebuilt it. The first occurrence only creates an
                                // empty entry.
                                if (!splitters[k].Contains(i))
                                    splitters[k].Add(i);
                                break;
                            }
                        }
                        if (!joinedListIsEqual)
                        {
                            joinedSetsX.Add(joinedListX);
                            joinedSetsY.Add(joinedListY);
                            splitters.Add(new List<int>());
                        }
                    }
                }
            }




            for (int i = 0; i < splitters.Count; i++)
            {
                // A joined set is kept only when it collected exactly iteration - 1 such indices;
                // all other candidates are dropped before testing.
                if (splitters[i].Count == (iteration - 1))
                {
                    cellsSetsX.Add(joinedSetsX[i]);
                    cellsSetsY.Add(joinedSetsY[i]);
                }
            }

       
        }
         
              

        List<List<int>> reductionListX = cellsSetsX;
        List<List<int>> reductionListY = cellsSetsY;

        List<List<int>> validSetsX = new List<List<int>>();
        List<List<int>> validSetsY = new List<List<int>>();

        // Each candidate is tested on its own clone with its cells reset. If the solver completes
        // the grid from those cells, the set is skipped; otherwise it is kept as valid.
        for (int i = 0; i < reductionListX.Count; i++)
        {
            GridObject tempGrid = gridToReduce.Clone();

            for (int j = 0; j < reductionListX[i].Count; j++)
            {

                tempGrid[reductionListX[i][j], reductionListY[i][j]].ResetPossibilitiesWithoutCurrentNumber();
            }


            GridObjectVersionned tempGridResult;

            if (TryFindOtherSolutionInCell(tempGrid, reductionListX[i], reductionListY[i], out tempGridResult))
                continue;

            validSetsX.Add(reductionListX[i]);
            validSetsY.Add(reductionListY[i]);
        }


        // More than one valid set means the next level can try to combine them, and the recursion
        // continues with iteration + 1.
        if (validSetsX.Count > 1)
        {
            return ReduceGridRecursive(validSetsX, validSetsY, iteration += 1, gridToReduce);
        }
        else if (validSetsX.Count == 1)
        {
            // A single valid set is final: a clone with its cells reset is returned.
            GridObject tempGrid = gridToReduce.Clone();

            for (int j = 0; j < validSetsX[0].Count; j++)
            {
                tempGrid[validSetsX[0][j], validSetsY[0][j]].ResetPossibilitiesWithoutCurrentNumber();
            }
            return tempGrid;
        }
        else
        {
            // No valid set at iteration 0 leaves the grid unchanged. At later levels, the first
            // set of the previous level, which had passed validation there, is reset on a clone
            // and returned instead.
            if (iteration < 1)
                return gridToReduce;

            GridObject tempGrid = gridToReduce.Clone();

            for (int j = 0; j < startingCellsX[0].Count; j++)
            {
                tempGrid[startingCellsX[0][j], startingCellsY[0][j]].ResetPossibilitiesWithoutCurrentNumber();
            }
            return tempGrid;
        }

    }


    /// <summary>
    /// Appends to the output lists every combination of iteration + 1 cells from the parallel input
    /// lists, in index order. The outer bound Count - iteration leaves room for the cells still to
    /// be added; four cells with iteration 1 give six pairs.
    /// </summary>
    private static void GetSetsRecursive(List<int> cellsSetX, List<int> cellsSetY, List<List<int>> cellsToReduceFromSetX, List<List<int>> cellsToReduceFromSetY, int iteration)
    {
        for (int i = 0; i < cellsSetX.Count - iteration; i++)
        {
            List<int> currentSetX = new List<int>();
            List<int> currentSetY = new List<int>();

            currentSetX.Add(cellsSetX[i]);
            currentSetY.Add(cellsSetY[i]);

            GetSetsRecursive(cellsSetX, cellsSetY, cellsToReduceFromSetX, cellsToReduceFromSetY, iteration, 0, i + 1, currentSetX, currentSetY);
        }
    }

    /// <summary>
    /// currentIteration counts the cells added after the first. The loop bound Count - (iteration -
    /// currentIteration - 1) keeps enough later cells for the remaining picks. Each branch copies
    /// the current set, so sibling combinations never share a list. When currentIteration reaches
    /// iteration, the finished set is appended.
    /// </summary>
    private static void GetSetsRecursive(List<int> cellsSetX, List<int> cellsSetY, List<List<int>> cellsToReduceFromSetX, List<List<int>> cellsToReduceFromSetY, int iteration, int currentIteration, int currentI, List<int> currentSetX, List<int> currentSetY)
    {
        if (currentIteration < iteration && currentI < cellsSetX.Count - (iteration - currentIteration - 1))
        {
            for (int i = currentI; i < cellsSetX.Count - (iteration - currentIteration - 1); i++)
            {
                List<int> tempSetX = new List<int>();
                List<int> tempSetY = new List<int>();

                tempSetX.AddRange(currentSetX);
                tempSetY.AddRange(currentSetY);

                tempSetX.Add(cellsSetX[i]);
                tempSetY.Add(cellsSetY[i]);

                GetSetsRecursive(cellsSetX, cellsSetY, cellsToReduceFromSetX, cellsToReduceFromSetY, iteration, currentIteration + 1, i + 1, tempSetX, tempSetY);
            }
        }
        else
        {
            cellsToReduceFromSetX.Add(currentSetX);
            cellsToReduceFromSetY.Add(currentSetY);
        }
    }

    /// <summary>
    /// Stores Clone results of the grid and the solution. Possibilities are reset with
    /// ResetPossibilitiesOnNonStartingCells(true) only on the playing grid; the solution is left as
    /// it came.
    /// </summary>
    internal static ExtendedGridObject CreateExtendedGridObject(GridObject grid, GridObject gridSolution, Mode mode, Difficulty difficulty)
    {
        ExtendedGridObject extendedGridObjectResult = new ExtendedGridObject();

        extendedGridObjectResult.GridSolution = gridSolution.Clone();
        extendedGridObjectResult.CurrentGrid = grid.Clone();
        extendedGridObjectResult.CurrentGrid.ResetPossibilitiesOnNonStartingCells(true); // At the start we should reset all cells full of multiple possibility

        extendedGridObjectResult.Mode = mode;
        extendedGridObjectResult.Difficulty = difficulty;

        return extendedGridObjectResult;
    }

    /// <summary>
    /// Target numbers of starting cells. Easy and Medium grids below the target are topped up to
    /// it. Hard and Devil grids are regenerated until they have at most HARD_GRID_NUMBER_OF_CELLS.
    /// </summary>
    public static int EASY_GRID_NUMBER_OF_CELLS = 35;
    public static int MEDIUM_GRID_NUMBER_OF_CELLS = 28;
    public static int HARD_GRID_NUMBER_OF_CELLS = 26;

    /// <summary>
    /// Generates a grid and counts the cells marked as starting cells during generation, then
    /// applies the difficulty. The solution is cloned before starting cells are added or the grid
    /// is reduced, so it keeps the full generated state.
    /// </summary>
    internal static ExtendedGridObject CreateGridForNormalMode(Difficulty difficulty)
    {
        GridObject grid = CreateRandomGrid();
        GridObject gridSolution = null;

        List<int> startingCellsX, startingCellsY;
        int numberOfStartingCells = GridHelper.GetNumberOfStartingCells(grid, out startingCellsX, out startingCellsY);
        int numberOfStartingCellsNeeded = 0;

        switch(difficulty)
        {
            case Difficulty.Easy:
                numberOfStartingCellsNeeded = EASY_GRID_NUMBER_OF_CELLS;
                gridSolution = grid.Clone();
                if (numberOfStartingCells < numberOfStartingCellsNeeded)
                    GridHelper.AddStartingCells(grid, numberOfStartingCells, numberOfStartingCellsNeeded);
                    break;

            case Difficulty.Medium:
                numberOfStartingCellsNeeded = MEDIUM_GRID_NUMBER_OF_CELLS;
                gridSolution = grid.Clone();
                if (numberOfStartingCells < numberOfStartingCellsNeeded)
                    GridHelper.AddStartingCells(grid, numberOfStartingCells, numberOfStartingCellsNeeded);
                break;

            case Difficulty.Hard:
                numberOfStartingCellsNeeded = HARD_GRID_NUMBER_OF_CELLS;
                // Regeneration repeats with no retry limit until a grid with at most 26 starting
                // cells appears.
                while (numberOfStartingCells > numberOfStartingCellsNeeded)
                {
                    grid = CreateRandomGrid();
                    // The starting cell lists are refreshed together with the count, so the Devil
                    // case below reduces the starting cells of the grid that was actually
                    // accepted.
                    numberOfStartingCells = GridHelper.GetNumberOfStartingCells(grid, out startingCellsX, out startingCellsY);
                }
                gridSolution = grid.Clone();
                break;
            case Difficulty.Devil:
                numberOfStartingCellsNeeded = HARD_GRID_NUMBER_OF_CELLS;
                while (numberOfStartingCells > numberOfStartingCellsNeeded)
                {
                    grid = CreateRandomGrid();
                    numberOfStartingCells = GridHelper.GetNumberOfStartingCells(grid, out startingCellsX, out startingCellsY);
                }
                gridSolution = grid.Clone();
                // Possibilities are reset on the non-starting cells before ReduceGrid clones and
                // tests this grid.
                grid.ResetPossibilitiesOnNonStartingCells(false);
                grid = ReduceGrid(startingCellsX, startingCellsY, grid);
                break;
        }

        return CreateExtendedGridObject(grid, gridSolution, Mode.Normal, difficulty);
    }

    /// <summary>
    /// The target shrinks by three cells per level: level 0 asks for 70 and level 5 for 55. Once
    /// the target is at or below the generated count, no cells are added. The solution is cloned
    /// before topping up.
    /// </summary>
    internal static ExtendedGridObject CreateGridForTimeAttackMode(int timeAttackLevel)
    {
        int numberOfStartingCellsNeeded = 70;
        numberOfStartingCellsNeeded -= timeAttackLevel * 3;

        GridObject grid = CreateRandomGrid();
        GridObject gridSolution = grid.Clone();

        List<int> startingCellsX, startingCellsY;
        int numberOfStartingCells = GridHelper.GetNumberOfStartingCells(grid, out startingCellsX, out startingCellsY);

        if (numberOfStartingCells < numberOfStartingCellsNeeded)
            GridHelper.AddStartingCells(grid, numberOfStartingCells, numberOfStartingCellsNeeded);

        return CreateExtendedGridObject(grid, gridSolution, Mode.TimeAttack, Difficulty.None);
    }

    /// <summary>
    /// Places nine random values. Each step removes the used row index, column index and digit from
    /// their lists, so no two placed cells share a row, a column or a digit. The same object is
    /// passed as both grid and solution, and CreateExtendedGridObject calls Clone on each.
    /// </summary>
    internal static ExtendedGridObject CreateGridForCreationMode()
    {
        GridObject gridSolution = new GridObject(true);

        System.Random rand = new System.Random();

        List<int> x = new List<int>() { 0, 1, 2, 3, 4, 5, 6, 7, 8 };
        List<int> y = new List<int>() { 0, 1, 2, 3, 4, 5, 6, 7, 8 };
        List<int> possibilities = new List<int>() { 1, 2, 3, 4, 5, 6, 7, 8, 9 };

        for (int i = 0; i < 9; i++)
        {
            int randomXtemp = rand.Next(0, x.Count);
            int randomYtemp = rand.Next(0, y.Count);
            int randomPossibilitiestemp = rand.Next(0, possibilities.Count);

            gridSolution[x[randomXtemp], y[randomYtemp]].Clear();
            gridSolution[x[randomXtemp], y[randomYtemp]].Add(possibilities[randomPossibilitiestemp]);

            gridSolution[x[randomXtemp], y[randomYtemp]].SetAsStartingCell();

            x.RemoveAt(randomXtemp);
            y.RemoveAt(randomYtemp);
            possibilities.RemoveAt(randomPossibilitiestemp);
        }

        return CreateExtendedGridObject(gridSolution, gridSolution, Mode.Creation, Difficulty.None);
    }

    /// <summary>
    /// Solves currentGrid itself, not a clone. Mode 1 fills empty cells and mode 2 fills cells
    /// without a single value with possibilities before solving; mode 0 and any other value leave
    /// the grid as given. A failed propagation from the starting cells returns false with a null
    /// result. If no cell needs choosing, the grid is returned as solved without the completeness
    /// check.
    /// </summary>
    public static bool TryFindSolution(out GridObjectVersionned gridSolution, GridObject currentGrid, short fillEmptyCellsWithPossibilities = 0)
    {

        switch (fillEmptyCellsWithPossibilities)
        {
            case 0:
                break;
            case 1:
                currentGrid.FillEmptyCellsWithPossibilities();
                break;
            case 2:
                currentGrid.FillNonOneSolutionCellsWithPossibilities();
                break;
        }

        GridObjectVersionned grids = new GridObjectVersionned();
        grids.Add(currentGrid, true);

        if (!GridHelper.EraseFromStartingCells(grids.Current))
        {
            gridSolution = null;
            return false;
        }


        grids.ChooseNextXAndY();

        if (!grids.ChosenX.Any())
        {
            gridSolution = grids;
            return true;
        }

        return TryFindSolutionWithFirstChosenNumbers(out gridSolution, grids);
    }

    /// <summary>
    /// Works on a clone. It returns true when propagating from the starting cells fails, or when it
    /// leaves any cell with zero or several possibilities. It returns false only when elimination
    /// alone settles every cell.
    /// </summary>
    public static bool RateIfDevilLevelGrid(GridObject currentGrid)
    {
        GridObject currentGridClone = currentGrid.Clone();
        currentGridClone.FillNonOneSolutionCellsWithPossibilities();
        if (!GridHelper.EraseFromStartingCells(currentGridClone))
        {
            return true;
        }

        for (int i = 0; i < 9; i++)
        {
            for (int j = 0; j < 9; j++)
            {
                if (currentGridClone[i, j].Count != 1)
                    return true;
            }
        }
        return false;
    }

}
