/*
 * One recorded grid action: its kind, the target cell and the numbers involved, all fixed at
 * construction.
 */
using System.Collections.Generic;

public class MemoryActionData
{
    public MemoryActionData(GridAction action, int col, int row, List<int> numbers)
    {
        Action = action;
        Col = col;
        Row = row;
        Numbers = numbers;
    }

    public GridAction Action { get; private set; }
    public int Col { get; private set; }
    public int Row { get; private set; }
    public List<int> Numbers { get; private set; }
}
