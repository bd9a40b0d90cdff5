/*
 * Wraps Google Play Games social calls with a waiting panel and a retry panel. Each call becomes
 * an action that takes a bool callback; that action is stored as the retry action and run at once.
 * Its callback hides the waiting panel, then either runs the follow-up or shows the retry panel,
 * whose button reruns the stored action through SocialPopUpScript. Scores and leaderboard ids are
 * chosen from ApplicationModel's mode, ranked mode and difficulty.
 */
using GooglePlayGames;
using System;
using UnityEngine;
using UnityEngine.Events;

public static class SocialScript
{
    /// <summary>
    /// Runs the action at once when the local user is already signed in; otherwise authentication
    /// goes through the waiting and retry flow, and the action runs only on success.
    /// </summary>
    public static void DoActionAndAuthenticateIfNeeded(Action action)
    {
        if (Social.localUser.authenticated)
        {
            action();
        }
        else
        {
            DoActionAndHandleError(
                Social.localUser.Authenticate,
                action);
        }
    }

    public static void DoActionAndHandleError(Action<Action<bool>> firstActionWithCallback, Action secondAction)
    {
        // Built as a single action so the retry button can repeat the whole first step with the
        // same follow-up.
        Action actionToCallOnRetry = () =>
        {
            firstActionWithCallback((success) => HandleErrorCallback(success, secondAction));
        };
        ShowSocialPanelWaiting(actionToCallOnRetry);
        actionToCallOnRetry();
    }

    /// <summary>
    /// Overload with no follow-up; its signature fits an Action&lt;bool&gt;, so it can be passed
    /// straight in as a platform callback, as ReportScore does.
    /// </summary>
    public static void HandleErrorCallback(bool success)
    {
        HandleErrorCallback(success, () => { });
    }

    public static void HandleErrorCallback(bool success, Action action)
    {
        // The waiting panel is hidden on both success and failure, before branching.
        HideSocialPanelWaiting();

        if (success)
        {
            action();
        }
        else
        {
            ShowSocialPanelRetry();
        }
    }

    private static RectTransform GetSocialPanelWaiting()
    {
        RectTransform returnedRectTransform = null;
        GameObject popupObject = GameObject.Find("CanvasSocialPopUp");

        // The true argument includes inactive children, which the panels are while hidden with
        // SetActive(false); the first child with the exact name is returned, or null if there is
        // none.
        foreach (var rectTransform in popupObject.GetComponentsInChildren<RectTransform>(true))
        {
            if (rectTransform.name == "Panel GameService Waiting")
            {
                returnedRectTransform = rectTransform;
                break;
            }
        }

        return returnedRectTransform;
    }

    private static RectTransform GetSocialPanelRetry()
    {
        RectTransform returnedRectTransform = null;
        GameObject popupObject = GameObject.Find("CanvasSocialPopUp");

        foreach (var rectTransform in popupObject.GetComponentsInChildren<RectTransform>(true))
        {
            if (rectTransform.name == "Panel GameService Retry")
            {
                returnedRectTransform = rectTransform;
                break;
            }
        }

        return returnedRectTransform;
    }

    internal static void UpdateLeaderboards()
    {
        long? score = GetScore();
        if (score.HasValue)
        {
            ReportScore(score.Value, GetLeaderboardId());
        }
    }

    private static void ReportScore(long score, string leaderboardId)
    {
        // action for after authentification
        Action actionReportScore = () =>
        {
            Social.ReportScore(score, GetLeaderboardId(), HandleErrorCallback);
        };

        // ask authentification before if needed
        DoActionAndAuthenticateIfNeeded(() =>
        {
            // Init Waiting
            ShowSocialPanelWaiting(actionReportScore);

            // report score
            actionReportScore();
        });
    }

    internal static void ShowSocialPanelWaiting(Action actionToCallOnRetry)
    {
        RectTransform rectTransform = GetSocialPanelWaiting();
        rectTransform.gameObject.SetActive(true);

        // The retry button runs this static field, so the most recent waiting call decides what
        // Retry repeats.
        SocialPopUpScript.ActionToCallOnRetry = actionToCallOnRetry;
    }

    private static void HideSocialPanelWaiting()
    {
        RectTransform rectTransform = GetSocialPanelWaiting();
        rectTransform.gameObject.SetActive(false);
    }

    private static void ShowSocialPanelRetry()
    {
        RectTransform rectTransform = GetSocialPanelRetry();
        rectTransform.gameObject.SetActive(true);
    }

    internal static void HideSocialPanelRetry()
    {
        RectTransform rectTransform = GetSocialPanelRetry();
        rectTransform.gameObject.SetActive(false);
    }

    private static string GetLeaderboardId()
    {
        // Returns one of twelve ids, chosen by ranked mode and then by game mode; difficulty
        // matters only in Normal mode. RankedMode.None, or Normal mode with Difficulty.None, falls
        // through to the empty string.
        if (ApplicationModel.RankedMode == RankedMode.NoPower)
        {
            switch (ApplicationModel.Mode)
            {
                case Mode.Normal:
                    switch (ApplicationModel.Difficulty)
                    {
                        case Difficulty.Easy:
                            return "LEADERBOARD_ID_NOPOWER_EASY";
                        case Difficulty.Medium:
                            return "LEADERBOARD_ID_NOPOWER_MEDIUM";
                        case Difficulty.Hard:
                            return "LEADERBOARD_ID_NOPOWER_HARD";
                        case Difficulty.Devil:
                            return "LEADERBOARD_ID_NOPOWER_DEVIL";
                    }
                    break;
                case Mode.TimeAttack:
                    return "LEADERBOARD_ID_NOPOWER_TIMEATTACK";
                case Mode.Creation:
                    return "LEADERBOARD_ID_NOPOWER_CREATION";
            }
        }
        else if (ApplicationModel.RankedMode == RankedMode.WithPower)
        {
            switch (ApplicationModel.Mode)
            {
                case Mode.Normal:
                    switch (ApplicationModel.Difficulty)
                    {
                        case Difficulty.Easy:
                            return "LEADERBOARD_ID_WITHPOWER_EASY";
                        case Difficulty.Medium:
                            return "LEADERBOARD_ID_WITHPOWER_MEDIUM";
                        case Difficulty.Hard:
                            return "LEADERBOARD_ID_WITHPOWER_HARD";
                        case Difficulty.Devil:
                            return "LEADERBOARD_ID_WITHPOWER_DEVIL";
                    }
                    break;
                case Mode.TimeAttack:
                    return "LEADERBOARD_ID_WITHPOWER_TIMEATTACK";
                case Mode.Creation:
                    return "LEADERBOARD_ID_WITHPOWER_CREATION";
            }
        }

        return string.Empty;
    }

    private static long? GetScore()
    {
        // Normal and Creation report elapsed seconds as milliseconds, so 83.5 s gives 83500;
        // TimeAttack reports the level times 100, so level 7 gives 700. Any other mode gives null,
        // and UpdateLeaderboards then reports nothing.
        switch (ApplicationModel.Mode)
        {
            case Mode.Normal:
                return (long)(ApplicationModel.Timer.GetCurrentTimeToDisplay() * 1000);
            case Mode.TimeAttack:
                return (long)(ApplicationModel.TimeAttackLevel * 100);
            case Mode.Creation:
                return (long)(ApplicationModel.Timer.GetCurrentTimeToDisplay() * 1000);
        }

        return null;
    }

    internal static void Activate()
    {
        // Makes the Play Games platform the handler behind the Unity Social API calls used in this
        // class.
        PlayGamesPlatform.Activate();
    }

    internal static void ShowLeaderboardUISpecificIfPossible()
    {
        // Opens the leaderboard for the current mode directly, without the authentication step
        // used elsewhere.
        PlayGamesPlatform.Instance.ShowLeaderboardUI(GetLeaderboardId());
    }
}
