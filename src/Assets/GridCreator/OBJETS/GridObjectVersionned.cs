using System.Collections.Generic;
using System.Linq;

namespace Assets
{
	/// <summary>
	/// A stack of grid snapshots for backtracking. Entry i of ChosenX, ChosenY and ChosenNumber
	/// records the cell and digit picked when going from version i to i + 1.
	/// </summary>
	public class GridObjectVersionned
	{
		int _version;
		int _versionInError;
		List<GridObject> _gridVersionned;
		bool _inError; // Tell us if we submit an error submission
		/// <summary>
		/// ThreadStatic fields get no per-thread initializer, so Rand creates each thread's
		/// instance lazily.
		/// </summary>
		[System.ThreadStatic]
		static System.Random _rand;

		static System.Random Rand { get { return _rand ?? (_rand = new System.Random()); } }

		/// <summary>
		/// Without cloning, the caller's grid becomes version 0 and is changed in place.
		/// </summary>
		public GridObjectVersionned(GridObject grid, bool toClone = false)
		{
			_gridVersionned = new List<GridObject>();
			if (toClone)
			{
				_gridVersionned.Add(grid.Clone());
			}
			else
			{
				_gridVersionned.Add(grid);
			}
			Initialize();
		}

		public GridObjectVersionned()
		{
			_gridVersionned = new List<GridObject>();
			Initialize();
		}

		public bool SolutionFound { get; set; }
		public int Version { get { return _version; } }

		/// <summary>
		/// Keep track of last choosen number (to check later if this choice is OK and not lead to error
		/// </summary>
		public List<int> ChosenNumber { get; private set; }
		/// <summary>
		/// stacks previously chosen x in list
		/// </summary>
		public List<int> ChosenX { get; private set; }
		/// <summary>
		/// stacks previously chosen y in list
		/// </summary>
		public List<int> ChosenY { get; private set; }

		private void Initialize()
		{
			_version = 0;
			_versionInError = 0;
			_inError = false;
			ChosenNumber = new List<int>();
			ChosenX = new List<int>();
			ChosenY = new List<int>();
		}

		public GridObject this[int i]
		{
			get { return _gridVersionned[i]; }
			set { _gridVersionned[i] = value; }
		}

		/// <summary>
		/// Get the last version of the gridobject
		/// </summary>
		public GridObject Current { get { return _gridVersionned[_version]; } }

		/// <summary>
		/// Adds a new version of the grid
		/// </summary>
		public void Add(GridObject grid, bool clone)
		{
			if (clone)
			{
				_gridVersionned.Add(grid.Clone());
			}
			else
			{
				_gridVersionned.Add(grid);
			}
		}

		public void Remove(int version)
		{
			_gridVersionned.RemoveAt(version);
		}

		public GridObject Last()
		{
			return _gridVersionned.Last();
		}

		internal int GetLastVersion()
		{
			return _gridVersionned.Count - 1;
		}

		public void IncreaseVersionNumber()
		{
			_version++;
		}

		public void DecreaseVersionNumber()
		{
			_version--;
		}

		/// <summary>
		/// Tries to handle an error, by going back one step in the grid creation
		/// </summary>
		/// <returns>false if it's not possible to revert anymore : we reached the initial state</returns>
		internal bool TryHandleError()
		{
			// On the first error the target is one version below the current one, and each further
			// error before StopErrorStatus retreats one more.
			if (!_inError)
			{
				_inError = true;
				_versionInError = _version - 1;
			}
			else
			{
				_versionInError--;
			}
			if (Version == 0 || _versionInError < 0)
			{
				return false;
			}
			// Each step drops the newest snapshot, then removes the digit chosen from that
			// version's cell so a retry cannot pick it again. Only ChosenNumber is popped; ChosenX
			// and ChosenY keep their entries.
			while (_version != _versionInError && _version > 0)
			{
				Remove(_version);
				DecreaseVersionNumber();
				int x = ChosenX[_version];
				int y = ChosenY[_version];
				Current[x][y].Remove(ChosenNumber[_version]);
				ChosenNumber.RemoveAt(_version);
			}
			return true;
		}

		public int CurrentChosenX { get { return ChosenX[_version]; } }
		public int CurrentChosenY { get { return ChosenY[_version]; } }

		/// <summary>
		/// Used to decide for a new version, increasing _version
		/// </summary>
		/// <returns></returns>
		internal bool VersionIsAtChosenMax()
		{
			// True when no cell has been recorded yet for the current version.
			return _version == ChosenX.Count;
		}

		internal bool ChooseNextXAndY()
		{
			var randomListX = new List<int>(9);
			var randomListY = new List<List<int>>(9);
			for (int x = 0; x < 9; x++)
			{
				var randomListTemp = new List<int>(9);
				for (int y = 0; y < 9; y++)
				{
					if (Current[x, y].Count > 1)
					{
						randomListTemp.Add(y);
					}
				}
				// Only columns with an unsolved cell are candidates, so a column is picked
				// uniformly first, then a row within it.
				if (randomListTemp.Count >= 1) 
				{
					randomListX.Add(x);
					randomListY.Add(randomListTemp);
				}
			}
			if (randomListX.Count == 0) // the previous x and y is not okay and there are no rand numbers avaliable. 
			{ 
				// With no unsolved cell left, the last coordinates are repeated so there is still
				// one entry per version.
				if (ChosenX.Any()) // checks for the first chosen number
				{
					ChosenX.Add(ChosenX.Last());
					ChosenY.Add(ChosenY.Last());
				}
				return false;
			}
			var rand = Rand;
			int listX = rand.Next(0, randomListX.Count);
			int listY = randomListY[listX][rand.Next(0, randomListY[listX].Count)];
			ChosenX.Add(randomListX[listX]);
			ChosenY.Add(listY);
			return true; // it is possible to choose new x and y
		}

		internal bool ChooseNextXAndYByPossibility()
		{
			var rand = Rand;
			var xChosen = rand.Next(0, 9);
			var yChosen = rand.Next(0, 9);
			var xMax = xChosen;
			var yMax = yChosen;
			bool found = false;
			// Scans from a random start and takes the first cell with 7 or more possibilities,
			// otherwise the unsolved cell with the most. The result is false only when every cell
			// has one possibility or none.
			bool possible = Current[xMax, yMax].Count <= 1;
			for (int i = 0; i < 9 && !found; i++)
			{
				var x = (xChosen + i)%9;
				for (int j = 0; j < 9 && !found; j++)
				{
					var y = (yChosen + j)%9;
					if (Current[x, y].Count >= 7)
					{
						xMax = x;
						yMax = y;
						found = true;
						possible = false;
					}
					else if (Current[x, y].Count > 1 && Current[x, y].Count > Current[xMax, yMax].Count)
					{
						xMax = x;
						yMax = y;
						possible = false;
					}
				}
			}
			if (possible)
			{
				return false;
			}
			ChosenX.Add(xMax);
			ChosenY.Add(yMax);
			return true;
		}

		internal bool ChooseNextXAndYSymmetric()
		{
			// Coordinates for this version are already recorded, e.g. the mirrored half of a
			// previous pick.
			if (ChosenX.Count != 0 && ChosenX.Count > Version)
			{
				// Already chosen
				return true;
			}
			var randomListX = new List<int>();
			var randomListY = new List<List<int>>();
			for (int x = 0; x < 9; x++)
			{
				var randomListTemp = new List<int>();
				for (int y = 0; y < 9; y++)
				{
					if (Current[x, y].Count > 1)
					{
						randomListTemp.Add(y);
					}
				}
				if (randomListTemp.Count >= 1)
				{
					randomListX.Add(x);
					randomListY.Add(randomListTemp);
				}
			}
			if (randomListX.Count == 0)
			{
				if (ChosenX.Any())
				{
					ChosenX.Add(ChosenX.Last());
					ChosenY.Add(ChosenY.Last());
				}
				return false;
			}
			var rand = Rand;
			int listX = rand.Next(0, randomListX.Count);
			int listY = randomListY[listX][rand.Next(0, randomListY[listX].Count)];
			ChosenX.Add(randomListX[listX]);
			ChosenY.Add(listY);
			// The mirrored cell is queued for the next version, e.g. (2, 5) then (5, 2), so each
			// call adds two entries.
			ChosenY.Add(randomListX[listX]);
			ChosenX.Add(listY);
			return true; // it is possible to choose new x and y
		}


		/// <summary>
		/// Used to delete the last version
		/// </summary>
		/// <returns>false if the version can't go down anymore (we're at the initial version)</returns>
		internal bool TryGoingBackOneVersion()
		{
			// Version 0 is never removed, and ChosenX and ChosenY are left untouched.
			if (_version > 0)
			{
				Remove(_version);
				DecreaseVersionNumber();
				ChosenNumber.RemoveAt(_version);
				return true;
			}
			return false;
		}
				
		internal void StopErrorStatus()
		{
			_inError = false;
		}

		internal void ChooseNextXAndY(int xCell, int yCell)
		{
			ChosenX.Add(xCell);
			ChosenY.Add(yCell);
		}
	}
}
