/*
 * Holds one grid cell as a list of candidate numbers: one entry means the cell is filled, nine
 * mean it is open. The int constructor turns a puzzle value into either a fixed starting cell or a
 * full candidate list, while the other constructors build empty or full lists. Starting-cell
 * status is kept apart from the candidate count and is set or cleared explicitly.
 */
using System.Collections.Generic;
using System.Text;
using UnityEngine;

namespace Assets
{
    [System.Serializable]
    public class CellObject
    {
        private List<int> _possibilities;
        private bool _isStartingCell;
        private bool _uniqueSolutionHandled;

        public CellObject(int value)
        {
            // 0 means an empty cell and gets all nine candidates; any other value becomes the only
            // candidate and marks the cell as a starting cell.
            if(value != 0)
            {
                _possibilities = new List<int>();
                _possibilities.Add(value);
                SetAsStartingCell();
            }
            else
            {
                ResetPossibilities();
            }
        }

        /// <summary>
        /// Empty list; Clone uses this constructor so that AddRange fills a fresh list.
        /// </summary>
        public CellObject()
        {
            _possibilities = new List<int>();
        }

        public CellObject(bool addDefaultPossibilities)
        {
            if (addDefaultPossibilities)
            {
                _possibilities = new List<int>() { 1, 2, 3, 4, 5, 6, 7, 8, 9 };
            }
            else
            {
                _possibilities = new List<int>();
            }
        }

        public bool WasDug
        {
            get;
            set;
        }

        public bool WasVerified
        {
            get;
            set;
        }

        public List<int> Possibilities
        {
            get
            {
                return _possibilities;
            }
        }

        /// <summary>
        /// Indexes the candidate list, not the numbers 1–9: this[0] is the first remaining
        /// candidate.
        /// </summary>
        public int this[int i]
        {
            get
            {
                return _possibilities[i];
            }
            set
            {
                _possibilities[i] = value;
            }
        }

        public bool IsStartingCell
        {
            get
            {
                return _isStartingCell;
            }
        }

        public int Count
        {
            get
            {
                return _possibilities.Count;
            }
        }

        public void Remove(int number)
        {
            _possibilities.Remove(number);
        }

        public void Clear()
        {
            _possibilities.Clear();
        }

        /// <summary>
        /// Duplicates are ignored, so each number appears at most once.
        /// </summary>
        public void Add(int number)
        {
            if (!_possibilities.Contains(number))
            {
                _possibilities.Add(number);
            }
        }

        /// <summary>
        /// Copies the candidates and the starting flag; WasDug, WasVerified and
        /// UniqueSolutionHandled are not copied and start false.
        /// </summary>
        public CellObject Clone()
        {
            CellObject cell = new CellObject();
            cell._possibilities.AddRange(_possibilities);
            cell._isStartingCell = _isStartingCell;
            return cell;
        }


        internal void _OldTestAndSetAsStartingCell()
        {
            if(Count == 1 && _possibilities[0] != 0)
            {
                _isStartingCell = true;
            }
        }

        internal void SetAsStartingCell()
        {
            _isStartingCell = true;
        }

        public bool UniqueSolutionHandled
        {
            get
            {
                return _uniqueSolutionHandled;
            }
            set
            {
                _uniqueSolutionHandled = value;
            }
        }

        internal void RemoveFromStartingCell()
        {
            _isStartingCell = false;
        }

        /// <summary>
        /// Replaces the list object, so a list obtained earlier through Possibilities keeps its old
        /// contents.
        /// </summary>
        internal void ResetPossibilities()
        {
            _possibilities = new List<int> { 1, 2, 3, 4, 5, 6, 7, 8, 9 };
        }

        /// <summary>
        /// Acts only on a filled cell: it reopens the cell with every candidate except its current
        /// number (5 becomes 1,2,3,4,6,7,8,9) and clears the starting flag.
        /// </summary>
        internal void ResetPossibilitiesWithoutCurrentNumber()
        {
            if(_possibilities.Count == 1)
            {
                _isStartingCell = false;
                int currentNumber = _possibilities[0];
                ResetPossibilities();
                Remove(currentNumber);
            }
        }

        /// <summary>
        /// Candidates are joined without separators, e.g. 1, 4, 7 gives "147".
        /// </summary>
        public override string ToString()
        {
            StringBuilder str = new StringBuilder();
            foreach (int number in _possibilities)
            {
                str.Append(number);
            }
            return str.ToString();
        }
    }
}
