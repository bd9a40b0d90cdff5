/*
 * Rewrites its Text every frame with the current timer, formatted as minutes:seconds.
 */
using UnityEngine;
using UnityEngine.UI;

public class TimeCounterScript : MonoBehaviour
{
    private Text _counterText;

    void Start()
    {
        _counterText = GetComponent<Text>();
    }

    void Update()
    {
        _counterText.text = UIScripts.FormatTimerString(ApplicationModel.Timer.GetCurrentTimeToDisplay());
    }
}
