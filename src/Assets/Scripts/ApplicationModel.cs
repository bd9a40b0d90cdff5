/*
 * Global static state shared across scripts: screen bounds in world units, the camera's
 * orthographic size, game mode, timer, difficulty, ranked mode, time-attack and creation progress,
 * plus fixed timing constants.
 */
using UnityEngine;

public class ApplicationModel
{
    public static Mode Mode;

    public static float ScreenLeft = -5.0f;
    public static float ScreenRight = +5.0f;
    public static float ScreenTop = +9.0f;
    public static float ScreenBottom = -9.0f;
    /// <summary>
    /// CameraSizeScript overwrites this at startup, enlarging it for screens narrower than 9:16.
    /// </summary>
    public static float CameraSize = 9;

    public static Timer Timer = new Timer();
    public static Difficulty Difficulty = Difficulty.Medium;
    public static RankedMode RankedMode = RankedMode.None;
    public static float TimeAttackLevel = 0;

    public static int CreationNbErrors = 0;

    public static bool GridIsResumed = false;

    public const int TimeAttackTimeGainedPerLevel = 60;
    public const int TimeAttackStartingTime = 60;
    public const int CreationErrorTimeMalus = 30;
}
