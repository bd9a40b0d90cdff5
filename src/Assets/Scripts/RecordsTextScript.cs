/*
 * Fills a text field once at start with the saved record for its mode and difficulty: a raw number
 * for time attack, a minutes:seconds time otherwise, or empty when the record is negative, meaning
 * none.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class RecordsTextScript : MonoBehaviour
{
    public Text TextObject;
    public Mode Mode;
    public Difficulty Difficulty;

    void Start()
    {
        var record = SaveLoad.Instance.RecordsData.GetRecord(Mode, Difficulty);
        if (record >= 0)
        {
            if (Mode == Mode.TimeAttack)
            {
                TextObject.text = record.ToString();
            }
            else
            {
                TextObject.text = UIScripts.FormatTimerString(record);
            }
        }
        else
        {
            TextObject.text = String.Empty;
        }
    }
}
