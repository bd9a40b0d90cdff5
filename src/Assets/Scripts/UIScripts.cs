/*
 * Thin MonoBehaviour entry points for UI events: timer control, menu and sudoku loading, opening
 * popups with the spotlight animation, and sign-in-gated leaderboards. FormatTimerString is shared
 * with other scripts to show seconds as minutes:seconds.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.EventSystems;

public class UIScripts : MonoBehaviour
{
    public void SetTimerActive(bool active)
    {
        ApplicationModel.Timer.SetActive(active);
    }

    public void ReturnMenu (int saveGrid)
    {
        OpenSudoku.ReturnMenu(saveGrid);
    }

    public void LoadNewSudoku(int difficulty)
    {
        OpenSudoku.TryLoadNewSudoku(difficulty);
    }

    public static string FormatTimerString(float timeToFormat)
    {
        // Both parts truncate: 125.7 gives 2 minutes and 5 seconds, shown as 2:05. Minutes are
        // neither padded nor capped, so 3725 shows as 62:05.
        float numberOfMinutes = (int)(timeToFormat / 60);
        float numberOfSeconds = (int)(timeToFormat % 60);
        return numberOfMinutes + ":" + numberOfSeconds.ToString("00");
    }

    public void OpenPopUpAnimation()
    {
        SpotlightAnimationManager.Instance.BringOnFront();
        SpotlightAnimationManager.Instance.Animation_GoSide();
    }

    public void OpenPopUpWithAnimation(UnityEngine.Object popUpToOpen)
    {
        var gameObject = (GameObject)popUpToOpen;
        // The popup appears after the 0.5 s delay in SetActive, while the spotlight animation
        // starts at once.
        StartCoroutine(SetActive(gameObject));

        SpotlightAnimationManager.Instance.BringOnFront();
        SpotlightAnimationManager.Instance.Animation_GoSide();
    }

    public void OpenPopUpWithAnimationIAP(UnityEngine.Object popUpToOpen)
    {
        // Opens the popup only in the NoPower ranked mode; in any other mode the call does
        // nothing.
        if (ApplicationModel.RankedMode == RankedMode.NoPower)
        {
            OpenPopUpWithAnimation(popUpToOpen);
        }
    }

    public void ClosePopUpAnimation()
    {
        SpotlightAnimationManager.Instance.BringOnBackground();
    }

    IEnumerator SetActive(GameObject obj)
    {
        yield return new WaitForSeconds(0.5f);
        obj.SetActive(true);
    }

    public void OpenRankedPopUp(UnityEngine.Object popUpToOpen)
    {
        // The popup opens only after sign-in succeeds, through the waiting and retry flow.
        SocialScript.DoActionAndAuthenticateIfNeeded(() =>
        {
            OpenPopUpWithAnimation(popUpToOpen);
        });
    }

    public void ShowLeaderboard()
    {
        SocialScript.DoActionAndAuthenticateIfNeeded(() =>
        {
            Social.ShowLeaderboardUI();
        });
    }
    
    public void ShowLeaderboardUISpecificIfPossible()
    {
        SocialScript.ShowLeaderboardUISpecificIfPossible();
    }
}
