/*
 * Leaves fullscreen, then sets the main camera's orthographic size and records it in
 * ApplicationModel.
 */
using UnityEngine;

public class CameraSizeScript : MonoBehaviour {
  const float StandardRatio = 0.5625f;
  const float StandardSize = 9;



  void Start()
  {
    if (Screen.fullScreen)
    {
      Screen.fullScreen = false;
    }

    if (Camera.main.aspect < StandardRatio)
    {
      // Narrow screens get a larger size to keep the full width visible, e.g. aspect 0.5 gives
      // 0.5625 / 0.5 * 9 = 10.125.
      ApplicationModel.CameraSize = StandardRatio / Camera.main.aspect * StandardSize;
    }
    else
    {
      ApplicationModel.CameraSize = StandardSize;
    }
    Camera.main.orthographicSize = ApplicationModel.CameraSize;
  }
}
