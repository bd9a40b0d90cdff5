using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using Assets;
using UnityEngine;

/// <summary>
/// Keeps up to MAX_GRID_TO_STORE pre-generated grids per difficulty, persisted in one file, and
/// refills them on a background creation thread.
/// </summary>
public class GridCacheManager
{
	static GridCacheManager _instance;
	GridCache _gridCache;
	const int MAX_GRID_TO_STORE = 10;
	const string FILE_NAME = "gridCache.sg";
	GridCreationThread _creationThread;

	string _persistentDataPath = String.Empty;

	/// <summary>
	/// The cache is loaded from disk before the creation thread exists, so the first refill counts
	/// against the stored grids.
	/// </summary>
	GridCacheManager()
	{
		Load();
		_creationThread = new GridCreationThread();
	}

	public static GridCacheManager Instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = new GridCacheManager();
			}
			return _instance;
		}
	}

	/// <summary>
	/// The leading slash is the separator between Application.persistentDataPath and the file name.
	/// </summary>
	static string FilePath { get { return "/" + FILE_NAME; } }

	void Load()
	{
		if (_gridCache == null)
		{
			_persistentDataPath = Application.persistentDataPath;
			if (File.Exists(_persistentDataPath + FilePath))
			{
				var bf = new BinaryFormatter();
				var file = File.Open(_persistentDataPath + FilePath, FileMode.Open);
				try
				{
					_gridCache = (GridCache)bf.Deserialize(file);
				}
				catch (Exception)
				{
					// A file that cannot be read as a GridCache gives an empty cache; the next
					// Save overwrites that file.
					_gridCache = new GridCache();
				}
				finally
				{
					file.Close();
				}
			}
			else
			{
				_gridCache = new GridCache();
			}
		}
	}

	static void Save(GridCache gridCache, string persistentDataPath)
	{
		var bf = new BinaryFormatter();
		// File.Create truncates, so the whole cache is rewritten on every save.
		var file = File.Create(persistentDataPath + FilePath);
		bf.Serialize(file, gridCache);
		file.Close();
	}

	/// <summary>
	/// Adds a new grid to the cache. Difficulty has to be set to a valid value
	/// </summary>
	/// <param name="gridToAdd"></param>
	public void AddGridAndSaveCache(ExtendedGridObject gridToAdd)
	{
		lock (_gridCache)
		{
			// A difficulty outside these four cases stores nothing, but the cache is still saved.
			switch (gridToAdd.Difficulty)
			{
				case Difficulty.Easy:
					_gridCache.EasyGrids.Add(gridToAdd);
					Debug.Log("easy grid added");
					break;
				case Difficulty.Medium:
					_gridCache.MediumGrids.Add(gridToAdd);
					Debug.Log("normal grid added");
					break;
				case Difficulty.Hard:
					_gridCache.HardGrids.Add(gridToAdd);
					Debug.Log("hard grid added");
					break;
				case Difficulty.Devil:
					_gridCache.DevilGrids.Add(gridToAdd);
					Debug.Log("devil grid added");
					break;
			}
			Save(_gridCache, _persistentDataPath);
		}
	}

	/// <summary>
	/// Returns a grid for the game mode, if any is available.
	/// Else returns 1 grid and start a creation thread if needed.
	/// If the thread is already working, it is restarted to take into account the grid just removed from the cache
	/// </summary>
	public ExtendedGridObject GetGridAndStartGeneratingNew(Difficulty difficulty)
	{
		lock (_gridCache)
		{
			ExtendedGridObject grid;
			List<ExtendedGridObject> availableGrids;
			switch (difficulty)
			{
				case Difficulty.Easy:
					availableGrids = _gridCache.EasyGrids;
					break;
				case Difficulty.Medium:
					availableGrids = _gridCache.MediumGrids;
					break;
				case Difficulty.Hard:
					availableGrids = _gridCache.HardGrids;
					break;
				case Difficulty.Devil:
					availableGrids = _gridCache.DevilGrids;
					break;
				default:
					throw new ArgumentOutOfRangeException("difficulty");
			}
			if (availableGrids.Count > 0)
			{
				// The int overload of Random.Range excludes the max, so the index is always in [0,
				// Count).
				int randomIndex = UnityEngine.Random.Range(0, availableGrids.Count);
				grid = availableGrids[randomIndex];
				availableGrids.RemoveAt(randomIndex);
			}
			else
			{
				// With the list empty, the grid is generated synchronously on the caller's thread.
				grid = Grid.CreateGridForNormalMode(difficulty);
			}
			// Restarted after the removal, so the refill counts include the grid just taken.
			StartCreationThread();
			return grid;
		}
	}

	/// <summary>
	/// Only starts a thraed if needed, without retrieving a grid
	/// </summary>
	public void StartGeneratingNew()
	{
		lock (_gridCache)
		{
			StartCreationThread();
		}
	}

	private void StartCreationThread()
	{
		// Number of grids to create for each list, e.g. 7 stored easy grids gives 10 - 7 = 3; zero
		// or less when the list is already full.
		int gridsToCreateForEasyMode = MAX_GRID_TO_STORE - _gridCache.EasyGrids.Count;
		int gridsToCreateForMediumMode = MAX_GRID_TO_STORE - _gridCache.MediumGrids.Count;
		int gridsToCreateForHardMode = MAX_GRID_TO_STORE - _gridCache.HardGrids.Count;
		int gridsToCreateForDevilMode = MAX_GRID_TO_STORE - _gridCache.DevilGrids.Count;
		// Aborted first so a running thread is replaced by one started with the current counts.
		_creationThread.Abort();
		_creationThread.Start(gridsToCreateForEasyMode, gridsToCreateForMediumMode, gridsToCreateForHardMode, gridsToCreateForDevilMode);
	}

	/// <summary>
	/// Returns a grid for the game mode, if any is available.
	/// Else returns 1 grid and start a creation thread if needed.
	/// If the thread is already working, it is restarted to take into account the grid just removed from the cache
	/// </summary>
	internal ExtendedGridObject GetTimeAttackGridAndStartGeneratingNew(int timeAttackLevel)
	{
		// Needed starting cells = 78 - 6 * level, e.g. level 3 gives 60. The first list whose cell
		// count is below this value is used, starting from easy.
		var numberOfNeededStartingCell = 78;
		numberOfNeededStartingCell -= timeAttackLevel*6;
		lock (_gridCache)
		{
			ExtendedGridObject grid;
			List<ExtendedGridObject> availableGrids;
			if (numberOfNeededStartingCell > Grid.EASY_GRID_NUMBER_OF_CELLS)
			{
				availableGrids = _gridCache.EasyGrids;
			}
			else if ( numberOfNeededStartingCell > Grid.MEDIUM_GRID_NUMBER_OF_CELLS)
			{
				availableGrids = _gridCache.MediumGrids;
			}
			else if (numberOfNeededStartingCell > Grid.HARD_GRID_NUMBER_OF_CELLS)
			{
				availableGrids = _gridCache.HardGrids;
			}
			else
			{
				availableGrids = _gridCache.DevilGrids;
			}
			if (availableGrids.Count > 0)
			{
				int randomIndex = UnityEngine.Random.Range(0, availableGrids.Count);
				grid = availableGrids[randomIndex];
				availableGrids.RemoveAt(randomIndex);
				// The stored solution is cloned so that topping up starting cells never changes
				// grid.GridSolution.
				GridObject tempGrid = grid.GridSolution.Clone();
				List<int> x, y;
				int numberOfStartingCells = GridHelper.GetNumberOfStartingCells(tempGrid, out x, out y);
				if (numberOfStartingCells < numberOfNeededStartingCell)
				{
					GridHelper.AddStartingCells(tempGrid, numberOfStartingCells, numberOfNeededStartingCell);
				}
				grid = Grid.CreateExtendedGridObject(tempGrid, grid.GridSolution, Mode.TimeAttack, Difficulty.None);
			}
			else
			{
				grid = Grid.CreateGridForTimeAttackMode((int)ApplicationModel.TimeAttackLevel);
			}
			StartCreationThread();
			return grid;
		}
	}

	internal void ClearCache()
	{
		File.Delete(_persistentDataPath + FilePath);
		_gridCache = new GridCache();
	}
}
