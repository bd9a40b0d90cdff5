/*
 * Retry button handler: swaps the retry panel for the waiting panel, re-registers the stored
 * action, then reruns it.
 */
using System;
using UnityEngine;

public class SocialPopUpScript : MonoBehaviour
{
    public static Action ActionToCallOnRetry;

    public void Retry()
    {
        // Reactive State
        SocialScript.HideSocialPanelRetry();
        SocialScript.ShowSocialPanelWaiting(ActionToCallOnRetry);

        // Retry
        ActionToCallOnRetry();
    }
}
