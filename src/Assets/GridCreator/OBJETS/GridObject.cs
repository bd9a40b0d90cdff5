/*
 * Holds a 9x9 sudoku grid as nine column lists of CellObject, indexed [x, y], where x picks the
 * column list and y the position within it. Constructors and the Init helpers build the columns,
 * Clone and the copy constructor copy cells one by one, and the Fill and Reset methods rewrite
 * each cell's candidate list in place. The class is marked serializable so whole grids can be
 * written with binary serialization.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Assets
{
	[System.Serializable]
	public class GridObject
	{
		/// <summary>
		/// The outer list is the column (x) and the inner list holds that column's cells (y). All
		/// indexers and loops assume 9 by 9.
		/// </summary>
		List<List<CellObject>> _grid;
		[System.Obsolete]
		Difficulty _gridDifficulty; // Obsolete since the use of ExtendedGridObject

		/// <summary>
		/// Creates nine empty columns. Cells must then be appended with Init or InitByAddingRow
		/// before any cell is indexed.
		/// </summary>
		public GridObject()
		{
			_grid = new List<List<CellObject>>(9);
			_grid.Add(new List<CellObject>());
			_grid.Add(new List<CellObject>());
			_grid.Add(new List<CellObject>());
			_grid.Add(new List<CellObject>());
			_grid.Add(new List<CellObject>());
			_grid.Add(new List<CellObject>());
			_grid.Add(new List<CellObject>());
			_grid.Add(new List<CellObject>());
			_grid.Add(new List<CellObject>());
		}

		/// <param name="addDefaultCols">If true, each new column is filled with default cells. The grid object is immediatly ready to be used</param>
		public GridObject(bool addDefaultCols)
		{
			_grid = new List<List<CellObject>>(9);
			// With true, each of the 81 cells is a new CellObject(true). With false, the columns
			// are left empty, as in the parameterless constructor.
			if (addDefaultCols)
			{
				for (int j = 0; j < 9; j++)
				{
					var col = new List<CellObject>();
					for (int k = 0; k < 9; k++)
					{
						col.Add(new CellObject(true));
					}
					_grid.Add(col);
				}
			}
			else
			{
				_grid.Add(new List<CellObject>());
				_grid.Add(new List<CellObject>());
				_grid.Add(new List<CellObject>());
				_grid.Add(new List<CellObject>());
				_grid.Add(new List<CellObject>());
				_grid.Add(new List<CellObject>());
				_grid.Add(new List<CellObject>());
				_grid.Add(new List<CellObject>());
				_grid.Add(new List<CellObject>());
			}
		}

		/// <summary>
		/// With addDefaultInEmpty false, every cell is deep-copied through CellObject.Clone.
		/// </summary>
		public GridObject(GridObject copyGrid, bool addDefaultInEmpty)
		{
			_grid = new List<List<CellObject>>(9);
			for (int col = 0; col < 9; col++)
			{
				var column = new List<CellObject>();
				for (int row = 0; row < 9; row++)
				{
					if (addDefaultInEmpty)
					{
						// Non-starting cells are replaced by fresh CellObject(true) cells. A
						// starting cell keeps only its single value, in a CellObject(false), and a
						// starting cell without exactly one value throws NotSupportedException.
						if (!copyGrid[col, row].IsStartingCell)
						{
							column.Add(new CellObject(true));
						}
						else
						{
							if (copyGrid[col, row].Count == 1)
							{
								column.Add(new CellObject(false));
								// The cell was added just above for this row, so column[row]
								// refers to it.
								column[row].Add(copyGrid[col, row][0]);
							}
							else
							{
								throw new System.NotSupportedException();
							}
						}
					}
					else
					{
						column.Add(copyGrid[col, row].Clone());
					}
				}
				_grid.Add(column);
			}
		}

		public CellObject this[int x, int y]
		{
			get { return _grid[x][y]; }
			set { _grid[x][y] = value; }
		}

		public List<CellObject> this[int x]
		{
			get { return _grid[x]; }
			set { _grid[x] = value; }
		}

		/// <summary>
		/// Replaces the empty columns of a fresh grid with cell-by-cell clones, so edits to the
		/// copy do not reach this grid's cells.
		/// </summary>
		public GridObject Clone()
		{
			var ret = new GridObject();
			for (int col = 0; col < 9; col++)
			{
				var column = new List<CellObject>();
				for (int row = 0; row < 9; row++)
				{
					column.Add(this[col, row].Clone());
				}
				ret[col] = column;
			}
			return ret;
		}

		/// <summary>
		/// Adds a column. This method is only used to instatiate a grid by yourself
		/// </summary>
		/// <param name="col">The new column</param>
		public void Add(List<CellObject> col)
		{
			_grid.Add(col);
		}

		/// <summary>
		/// Appends nine cells to column x, top to bottom. It is meant to be called once per column
		/// on a grid made with the parameterless constructor.
		/// </summary>
		public void Init(int x, int r1, int r2, int r3, int r4, int r5, int r6, int r7, int r8, int r9)
		{
			_grid[x].Add(new CellObject(r1));
			_grid[x].Add(new CellObject(r2));
			_grid[x].Add(new CellObject(r3));
			_grid[x].Add(new CellObject(r4));
			_grid[x].Add(new CellObject(r5));
			_grid[x].Add(new CellObject(r6));
			_grid[x].Add(new CellObject(r7));
			_grid[x].Add(new CellObject(r8));
			_grid[x].Add(new CellObject(r9));
		}

		/// <summary>
		/// Appends one cell to the end of every column, so nine calls in order build the grid row
		/// by row. A tenth call would give columns of ten cells.
		/// </summary>
		public void InitByAddingRow(int col1, int col2, int col3, int col4, int col5, int col6, int col7, int col8, int col9)
		{
			_grid[0].Add(new CellObject(col1));
			_grid[1].Add(new CellObject(col2));
			_grid[2].Add(new CellObject(col3));
			_grid[3].Add(new CellObject(col4));
			_grid[4].Add(new CellObject(col5));
			_grid[5].Add(new CellObject(col6));
			_grid[6].Add(new CellObject(col7));
			_grid[7].Add(new CellObject(col8));
			_grid[8].Add(new CellObject(col9));
		}

		/// <summary>
		/// Only empty cells receive candidates 1 to 9. Cells with any value, even several, are left
		/// as they are.
		/// </summary>
		internal void FillEmptyCellsWithPossibilities()
		{
			for (int col = 0; col < 9; col++)
			{
				for (int row = 0; row < 9; row++)
				{
					if (this[col, row].Count == 0)
					{
						for (int el = 1; el < 10; el++)
						{
							this[col, row].Add(el);
						}
					}
				}
			}
		}

		internal void FillNonOneSolutionCellsWithPossibilities()
		{
			for (int col = 0; col < 9; col++)
			{
				for (int row = 0; row < 9; row++)
				{
					// The cell is cleared first so that cells with several candidates do not end
					// up with duplicates. Cells with exactly one value are kept as fixed.
					if (this[col, row].Count != 1)
					{
						this[col, row].Clear();
						for (int el = 1; el < 10; el++)
						{
							this[col, row].Add(el);
						}
					}
				}
			}
		}

		/// <summary>
		/// Empties every cell whose candidates include 0.
		/// </summary>
		internal void _OldRemove0Numbers()
		{
			for (int col = 0; col < 9; col++)
			{
				for (int row = 0; row < 9; row++)
				{
					if (this[col, row].Possibilities.Contains(0))
					{
						this[col, row].Clear();
					}
				}
			}			
		}

		/// <summary>
		/// Resets the possibilities for each cell, ths is used for building solution grids
		/// </summary>
		/// <param name="clearCells">If true, the possibilities of the cells are cleared (empty cells). Else they are set to their inital value</param>
		public void ResetPossibilitiesOnNonStartingCells(bool clearCells)
		{
			for (int col = 0; col < 9; col++)
			{
				for (int row = 0; row < 9; row++)
				{
					if (!this[col, row].IsStartingCell)
					{
						if (clearCells)
						{
							this[col, row].Clear();
						}
						else
						{
							this[col, row].ResetPossibilities();
						}
					}
				}
			}
		}

		internal void _OldSetAsStartingCells()
		{
			for (int i = 0; i < 9; i++)
			{
				for (int j = 0; j < 9; j++)
				{
					this[i, j]._OldTestAndSetAsStartingCell();
				}
			}
		}

		/// <summary>
		/// Prints one text line per y, walking x inside it, so each line shows the y-th entry of
		/// every column, separated by " | ".
		/// </summary>
		public override string ToString()
		{
			var ret = new StringBuilder();
			for (int row = 0; row < 9; row++)
			{
				for (int col = 0; col < 9; col++)
				{
					ret.Append(this[col, row]);
					ret.Append(" | ");
				}
				ret.AppendLine();
			}
			return ret.ToString();
		}
	}
}
