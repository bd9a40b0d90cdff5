/*
 * Keeps a toggle, the saved soundsOn preference and the global audio pause in step; a missing
 * preference defaults to 1, so sound starts on.
 */
using UnityEngine;
using UnityEngine.UI;

public class SoundsSettingsScript : MonoBehaviour
{
    private Toggle _toggle;

    private void OnEnable()
    {
        var soundsOn = PlayerPrefs.GetInt("soundsOn", 1) == 1;
        _toggle = GetComponent<Toggle>();
        AudioListener.pause = !soundsOn;
        _toggle.isOn = soundsOn;
    }

    public void Toggle_Changed(bool isToggled)
    {
        PlayerPrefs.SetInt("soundsOn", isToggled ? 1 : 0);
        AudioListener.pause = !isToggled;
    }
}
