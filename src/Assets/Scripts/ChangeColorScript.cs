using UnityEngine;
using UnityEngine.UI;

public class ChangeColorScript : MonoBehaviour {
  public Image ImageToAnimate;

  ColorAnimator _colorAnimator;

  int _currentNumberColor;

  /// <summary>
  /// Starts the image on a random number colour and then, whenever the animator reports its fade is
  /// over, fades toward the next colour in the 1–9 cycle.
  /// </summary>
  void Start()
  {
    _colorAnimator = new ColorAnimator(1);
    // The integer overload excludes the upper bound, giving 1 to 9.
    _currentNumberColor = Random.Range(1, 10);
    ImageToAnimate.color = CellAnimationObjects.GetNumberColor(_currentNumberColor, 1);
  }

  void Update ()
  {
    _colorAnimator.Update(Time.deltaTime, ImageToAnimate);
    if (_colorAnimator.IsAnimationOver)
    {
      // Wraps 9 back to 1: 9 % 9 + 1 = 1, while 4 % 9 + 1 = 5.
      _currentNumberColor = _currentNumberColor%9 + 1;
      _colorAnimator.StartGoingNextColor(CellAnimationObjects.GetNumberColor(_currentNumberColor, 1), ImageToAnimate.color, 1);
    }
  }
}
