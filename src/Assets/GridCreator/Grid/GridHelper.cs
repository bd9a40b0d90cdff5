/*
 * Static helpers that narrow the candidate lists of a 9x9 GridObject and inspect its starting
 * cells. Propagation removes a resolved cell's value from every other cell that shares its first
 * index, its second index or its 3x3 block. The recursive variant keeps going while new
 * single-value cells appear, and marks each one as handled so it is processed once.
 * FindUniquePossibilityRecursive then alternates a dead-end check with hidden-single placement
 * until nothing changes. Every propagation step returns false as soon as some cell is left with no
 * candidate, and the grid is edited in place and not restored on failure.
 */
using System;
using System.Collections.Generic;
using Assets;

public static class GridHelper
{
	/// <summary>
	/// Only a cell already narrowed to exactly one value is propagated. Cells with zero or several
	/// values return true and are left untouched.
	/// </summary>
	internal static bool EraseNumberFromRowsColsBlocks(GridObject grid, int xCell, int yCell)
	{
		if (grid[xCell, yCell].Count == 1)
		{
			return EraseNumberFromRowsColsBlocks(grid, grid[xCell, yCell][0], xCell, yCell);
		}
		return true;
	}

	/// <summary>
	/// This function makes sure that the Possibilities 
	/// are remaining into rows, cols and blocks
	/// The return value is false if the grid is in an error state
	/// </summary>
	static bool EraseNumberFromRowsColsBlocks(GridObject grid, int number, int xCell, int yCell)
	{
		#region col
		// Removes the value from every other cell with the same second index. It returns at the
		// first emptied cell, so the removals already made stay in the grid.
		for (int row = 0; row < 9; row++)
		{
			if (row != xCell)
			{
				grid[row, yCell].Remove(number);
				if (grid[row, yCell].Count == 0)
				{
					return false;
				}
			}
		}
		#endregion
		#region row
		// Does the same removal along the first index, reaching the cells through the column list
		// grid[xCell].
		for (int col = 0; col < 9; col++)
		{
			if (col != yCell)
			{
				grid[xCell][col].Remove(number);
				if (grid[xCell][col].Count == 0)
				{
					return false;
				}
			}
		}
		#endregion
		#region block
		// Rounds each index down to its block origin. For example, cell (5, 7) gives block origin
		// (3, 6), which covers indices 3-5 and 6-8.
		int xBlock = (xCell / 3) * 3;
		int yBlock = (yCell / 3) * 3;

		for (int x = xBlock; x < xBlock + 3; x++)
		{
			for (int y = yBlock; y < yBlock + 3; y++)
			{
				if (x != xCell || y != yCell)
				{
					grid[x, y].Remove(number);
					if (grid[x, y].Count == 0)
					{
						return false;
					}
				}
			}
		}
		#endregion
		return true;
	}

	/// <summary>
	/// Propagates the value placed at (xCell, yCell), then runs the hidden-single search. The
	/// search is skipped when propagation has already found a contradiction.
	/// </summary>
	public static bool EraseNumberFromRowsColsBlocksRecursiveAndFindUniquePossibility(GridObject grid, int number, int xCell, int yCell)
	{
		var possible = EraseNumberFromRowsColsBlocksRecursive(grid, number, xCell, yCell);
		if (possible)
		{
			possible = FindUniquePossibilityRecursive(grid);
		}
		return possible;
	}

	/// <summary>
	/// Uses the same single-value guard as the public overload, but sends the cell to the recursive
	/// propagation that the hidden-single search relies on.
	/// </summary>
	static bool EraseNumberFromRowsColsBlocksRecursive(GridObject grid, int xCell, int yCell)
	{
		if (grid[xCell, yCell].Count == 1)
		{
			return EraseNumberFromRowsColsBlocksRecursive(grid, grid[xCell, yCell][0], xCell, yCell);
		}
		return true;
	}

	static bool EraseNumberFromRowsColsBlocksRecursive(GridObject grid, int number, int xCell, int yCell)
	{
		#region col
		for (int row = 0; row < 9; row++)
		{
			if (row != xCell)
			{
				grid[row, yCell].Remove(number);
				if (grid[row, yCell].Count == 0)
				{
					return false;
				}
			}
		}
		#endregion
		#region row
		for (int col = 0; col < 9; col++)
		{
			if (col != yCell)
			{
				grid[xCell][col].Remove(number);
				if (grid[xCell][col].Count == 0)
				{
					return false;
				}
			}
		}
		#endregion
		#region block
		int xBlock = (xCell / 3) * 3;
		int yBlock = (yCell / 3) * 3;

		for (int x = xBlock; x < xBlock + 3; x++)
		{
			for (int y = yBlock; y < yBlock + 3; y++)
			{
				if (x != xCell || y != yCell)
				{
					grid[x,y].Remove(number);
					if (grid[x, y].Count == 0)
					{
						return false;
					}
				}
			}
		}
		#endregion
		#region red zones
		// The source cell is marked before the scan below, so the scan cannot pick it again.
		// Without the flag, this single-value cell would be propagated over and over and the
		// recursion would not end.
		grid[xCell, yCell].UniqueSolutionHandled = true;
		bool possible = true;
		// Scans all cells for any other cell now reduced to one value and not yet handled, and
		// propagates each one. The scan restarts from (0, 0) at every recursion level and stops at
		// the first contradiction.
		for (int row = 0; row < 9 && possible; row++)
		{
			for (int col = 0; col < 9 && possible; col++)
			{
				if (grid[row, col].Count == 1 && !grid[row, col].UniqueSolutionHandled)
				{
					possible = EraseNumberFromRowsColsBlocksRecursive(grid, grid[row, col][0], row, col);
				}
			}
		}
		#endregion
		return possible;
	}

	/// <summary>
	/// Repeats the dead-end check and one hidden-single pass while the pass still places values,
	/// because each placement can create new singles. Returns false on the first contradiction.
	/// </summary>
	static bool FindUniquePossibilityRecursive(GridObject grid)
	{
		bool possible = true;
		bool change;
		do
		{
			possible = FindNoPossibility(grid);
			change = false;
			if (possible)
			{
				possible = FindUniquePossibility(grid, out change);
			}
		} while (possible && change);
		return possible;
	}

	/// <summary>
	/// This method searches for a possibility with no other choice
	/// The aimg is to reduce the amount of possibilities in the computation of uniqueness of solutions
	/// *** WARNING : This function does not reduce the possibilites on other rows
	/// I have tested it and it will produce a lot of problems ***
	/// </summary>
	/// <param name="grid"></param>
	/// <param name="change"></param>
	/// <returns>false if no possibility found</returns>
	static bool FindUniquePossibility(GridObject grid, out bool change)
	{
		bool possible = true;
		change = false;
	    // Makes three passes: along the first index, along the second index, then over the blocks.
	    // A value counts only in cells not yet handled, and counting stops past one because only a
	    // count of exactly one matters.
	    for (int poss = 1; poss < 10; poss++)
	    {
	        for (int row = 0; possible && row < 9; row++)
	        {
	            int totalPossibility = 0;
	            int lastCol = 0;
	            for (int col = 0; possible && totalPossibility <= 1 && col < 9; col++)
	            {
	                if (!grid[row, col].UniqueSolutionHandled &&
	                    grid[row, col].Possibilities.Contains(poss))
	                {
	                    lastCol = col;
	                    totalPossibility++;
	                }
	            }
	            // For example, if 4 appears only at (2, 6) among the unhandled cells with first
	            // index 2, that cell becomes [4] and 4 is removed from its peers. Setting change
	            // makes the caller run another round.
	            if (totalPossibility == 1)
	            {
	                grid[row, lastCol].Clear();
	                grid[row, lastCol].Add(poss);
	                possible = EraseNumberFromRowsColsBlocksRecursive(grid, row, lastCol);
	                change = true;
	            }
	        }
	    }
	    if (possible)
	    {
	        for (int poss = 1; poss < 10; poss++)
	        {
	            for (int col = 0; possible && col < 9; col++)
	            {
	                int totalPossibility = 0;
	                int lastRow = 0;
	                for (int row = 0; possible && totalPossibility <= 1 && row < 9; row++)
	                {
	                    if (!grid[row, col].UniqueSolutionHandled &&
	                        grid[row, col].Possibilities.Contains(poss))
	                    {
	                        lastRow = row;
	                        totalPossibility++;
	                    }
	                }
	                if (totalPossibility == 1)
	                {
	                    grid[lastRow, col].Clear();
	                    grid[lastRow, col].Add(poss);
	                    possible = EraseNumberFromRowsColsBlocksRecursive(grid, lastRow, col);
	                    change = true;
	                }
	            }
	        }
	    }
	    if (possible)
	    {
	        for (int poss = 1; poss < 10; poss++)
	        {
	            for (int block = 0; block < 9; block++)
	            {
	                int totalPossibility = 0;
	                int lastRow = 0;
	                int lastCol = 0;
	                // Maps the block number to its origin with block % 3 and block / 3. For
	                // example, block 5 starts at (6, 3).
	                int xBlock = (block % 3) * 3;
	                int yBlock = (block / 3) * 3;
	                // Once possible is false, these inner conditions skip every cell, so the count
	                // stays 0 and nothing more is placed, even though the outer block loops keep
	                // running.
	                for (int row = xBlock; row < xBlock + 3 && (possible && totalPossibility <= 1); row++)
	                {
	                    for (int col = yBlock; col < yBlock + 3 && (possible && totalPossibility <= 1); col++)
	                    {
	                        if (!grid[row, col].UniqueSolutionHandled &&
	                            grid[row, col].Possibilities.Contains(poss))
	                        {
	                            lastRow = row;
	                            lastCol = col;
	                            totalPossibility++;
	                        }
	                    }
	                }
	                if (totalPossibility == 1)
	                {
	                    grid[lastRow, lastCol].Clear();
	                    grid[lastRow, lastCol].Add(poss);
	                    possible = EraseNumberFromRowsColsBlocksRecursive(grid, lastRow, lastCol);
	                    change = true;
	                }
	            }
	        }
	    }
	    return possible;
	}

	/// <summary>
	/// Returns false when some value 1 to 9 has no candidate cell left in a line along the first
	/// index, a line along the second index, or a block, since such a grid cannot be completed.
	/// Handled cells count here too, and each search stops at its first match.
	/// </summary>
	static bool FindNoPossibility(GridObject grid)
	{
		for (int poss = 1; poss < 10; poss++)
		{
			for (int row = 0; row < 9; row++)
			{
				int totalPossibility = 0;
				for (int i = 0; i < 9; i++)
				{
					if (grid[row, i].Possibilities.Contains(poss))
					{
						totalPossibility++;
						break;
					}
				}
				if (totalPossibility == 0)
				{
					return false;
				}
			}
		}
		#region cols
		for (int poss = 1; poss < 10; poss++)
		{
			for (int col = 0; col < 9; col++)
			{
				int totalPossibility = 0;
				for (int i = 0; i < 9; i++)
				{
					if (grid[i, col].Possibilities.Contains(poss))
					{
						totalPossibility++;
						break;
					}
				}
				if (totalPossibility == 0)
				{
					return false;
				}
			}
		}
		#endregion
		#region blocks
		for (int poss = 1; poss < 10; poss++)
		{
			for (int block = 0; block < 9; block++)
			{
				int totalPossibility = 0;
				int xBlock = (block%3)*3;
				int yBlock = (block/3)*3;
				for (int row = xBlock; row < xBlock + 3 && totalPossibility == 0; row++)
				{
					for (int col = yBlock; col < yBlock + 3 && totalPossibility == 0; col++)
					{
						if (grid[row, col].Possibilities.Contains(poss))
						{
							totalPossibility++;
						}
					}
				}
				if (totalPossibility == 0)
				{
					return false;
				}
			}
		}
		#endregion
		return true;
	}

	/// <summary>
	/// Walks by second index, then by first index, and returns parallel lists: startingCellsX[i]
	/// and startingCellsY[i] together give the i-th starting cell found.
	/// </summary>
	public static int GetNumberOfStartingCells(GridObject grid, out List<int> startingCellsX, out List<int> startingCellsY)
	{
		int nbr = 0;
		startingCellsX = new List<int>();
		startingCellsY = new List<int>();
		for (int y = 0; y < 9; y++)
		{
			for (int x = 0; x < 9; x++)
			{
				if (grid[x, y].IsStartingCell)
				{
					nbr++;
					startingCellsX.Add(x);
					startingCellsY.Add(y);
				}
			}
		}
		return nbr;
	}

	/// <summary>
	/// Promotes randomly picked non-starting cells until the count reaches goal. Nothing is added
	/// when numberOfStartingCells is already at or above goal.
	/// </summary>
	public static void AddStartingCells(GridObject grid, int numberOfStartingCells, int goal)
	{
		var rand = new Random();
		while (numberOfStartingCells < goal)
		{
			var randomCell = GetNewStartingCell(grid, rand);
			randomCell.SetAsStartingCell();
			numberOfStartingCells++;
		}
	}

	/// <summary>
	/// Starts from a random cell and walks forward along the first index, wrapping into the next
	/// second index, until it meets a cell that is not a starting cell. For example, a starting
	/// cell at (8, 8) steps to (0, 0).
	/// </summary>
	static CellObject GetNewStartingCell(GridObject grid, Random rand)
	{
		int newCellX = rand.Next(0, 9);
		int newCellY = rand.Next(0, 9);
		while (grid[newCellX, newCellY].IsStartingCell)
		{
			newCellX++;
			if (newCellX >= 9)
			{
				newCellX = 0;
				newCellY = (newCellY + 1)%9;
			}
		}
		return grid[newCellX, newCellY];
	}

	/// <summary>
	/// Propagates the first value of every starting cell that has any value, running the
	/// hidden-single search after each one, and stops at the first contradiction.
	/// </summary>
	internal static bool EraseFromStartingCells(GridObject grid)
	{
		for (int row = 0; row < 9; row++)
		{
			for (int col = 0; col < 9; col++)
			{
				if (grid[row, col].IsStartingCell)
				{
					if (grid[row, col].Count != 0)
					{
						if (!EraseNumberFromRowsColsBlocksRecursiveAndFindUniquePossibility(grid, grid[row, col][0], row, col))
						{
							return false;
						}
					}
				}
			}
		}
		return true;
	}

	/// <summary>
	/// Flattens a cell to an index from 0 to 80, with the first index varying fastest. For example,
	/// (2, 1) gives 11.
	/// </summary>
	internal static int GetGridPosition(int x, int y)
	{
		return (y*9 + x);
	}

	/// <summary>
	/// On failure the out value is a GridObject with nine empty column lists, not null.
	/// </summary>
	internal static bool TryFindSolutionFromGameGrid(GridObject currentGrid, out GridObject solution)
	{
		GridObjectVersionned objectVersionned;
		if (Grid.TryFindSolution(out objectVersionned, currentGrid, 2))
		{
			solution = objectVersionned.Current;
			return true;
		}
		solution = new GridObject();
		return false;
	}

	/// <summary>
	/// Works on clones, so the solver call never touches the caller's grid. The two out lists are
	/// parallel: entry i of each together names one cell.
	/// </summary>
	public static bool GridIsValid(ExtendedGridObject gridObjectOriginal, out List<int> colsInError, out List<int> rowsInError)
	{
		var gridObject = gridObjectOriginal.Clone();
		colsInError = new List<int>();
		rowsInError = new List<int>();
		GridObject gridVersionned = gridObject.CurrentGrid.Clone();
		GridObjectVersionned solution;
		var gridIsValid = Grid.TryFindSolution(out solution, gridVersionned, 1);
		// Error cells are listed only when the solver fails and a stored solution exists. A cell
		// that still has candidates but lacks its solution value is flagged, and empty cells are
		// skipped.
		if (!gridIsValid && gridObject.GridSolution != null)
		{
			for (int col = 0; col < 9; col++)
			{
				for (int row = 0; row < 9; row++)
				{
					if (gridVersionned[col, row].Count > 0 && !gridVersionned[col, row].Possibilities.Contains(gridObject.GridSolution[col, row][0]))
					{
						colsInError.Add(col);
						rowsInError.Add(row);
					}
				}
			}
		}
		return gridIsValid;
	}

	/// <summary>
	/// Returns a fraction from 0 to 1, not a percentage. Only cells holding exactly one value equal
	/// to the solution count, so 27 matching cells give 27 / 81, about 0.333.
	/// </summary>
	public static float GetPerCentFinishedGrid(GridObject currentGrid, GridObject gridSolution)
	{
		float nbrOk = 0;
		for (int col = 0; col < 9; col++)
		{
			for (int row = 0; row < 9; row++)
			{
				if (currentGrid[col, row].Count == 1 &&
					gridSolution[col, row][0] == currentGrid[col, row][0])
				{
					nbrOk++;
				}
			}
		}
		return nbrOk / 81;
	}

	/// <summary>
	/// Makes one non-recursive pass over all 81 cells and ignores failures. A cell resolved by a
	/// later removal is propagated only if the pass has not already gone past it.
	/// </summary>
	internal static void ReducePossibilities(GridObject clone)
	{
		for (int i = 0; i < 9; i++)
		{
			for (int j = 0; j < 9; j++)
			{
				GridHelper.EraseNumberFromRowsColsBlocks(clone, i, j);
			}
		}
	}
}
