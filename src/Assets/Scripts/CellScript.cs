/*
 * Ties a grid cell's GameObject to its Cell data: callers set the starting number and column/row
 * before Start, which builds the Cell from them, and pressing the cell makes it NumberScript's
 * current cell.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class CellScript : MonoBehaviour, IPointerDownHandler{
  private Cell _cell;
  private int _startingNumber;
  private int _col;
  private int _row;

  internal Cell GetCell()
  {
    return _cell;
  }


    void Start()
    {
    _cell = new Cell(_startingNumber, _col, _row, gameObject, this);
  }


  internal void SetStartingNumber(int number)
  {
    _startingNumber = number;
  }


  internal void SetPositionInGrid(int x, int y)
  {
    _col = x;
    _row = y;
  }

  public void OnPointerDown(PointerEventData eventData)
  {
    NumberScript.ChangeCurrentCell(_cell);
  }
}
