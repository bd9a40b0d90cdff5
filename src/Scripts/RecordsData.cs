/*
 * Holds the best result for each of six mode and difficulty pairs and is binary-serialized by
 * SaveLoad into the records file. A value of -1 marks a pair with no record yet. Normal and
 * Creation keep the lowest value, while Time Attack keeps the highest.
 */
using System;
using UnityEngine;

[Serializable]
public class RecordsData
{
    /// <summary>
    /// BinaryFormatter stores these private fields by name, so renaming one no longer matches the
    /// data in an existing records file.
    /// </summary>
    float _bestNormalEasy = -1;
    float _bestNormalMedium = -1;
    float _bestNormalHard = -1;
    float _bestNormalDevil = -1;
    float _bestTimeAttack = -1;
    float _bestCreation = -1;

    /// <summary>
    /// Difficulty only matters in Normal mode; Time Attack and Creation each have one record,
    /// whatever difficulty is passed.
    /// </summary>
    public float GetRecord(Mode mode, Difficulty difficulty)
    {
        switch (mode)
        {
            case Mode.Normal:
                switch (difficulty)
                {
                    case Difficulty.Easy:
                        return _bestNormalEasy;
                    case Difficulty.Medium:
                        return _bestNormalMedium;
                    case Difficulty.Hard:
                        return _bestNormalHard;
                    case Difficulty.Devil:
                        return _bestNormalDevil;
                }
                break;
            case Mode.TimeAttack:
                return _bestTimeAttack;
            case Mode.Creation:
                return _bestCreation;
        }
        // Normal mode with a difficulty outside the four cases, or any other mode, yields 99999
        // instead of a stored value.
        return 99999;
    }

    /// <summary>
    /// Returns true only when the value was stored, which SaveLoad uses to decide whether to
    /// rewrite the file.
    /// </summary>
    public bool TrySetNewRecord(Mode mode, Difficulty difficulty, float newRecord)
    {
        switch (mode)
        {
            case Mode.Normal:
                switch (difficulty)
                {
                    case Difficulty.Easy:
                        // A negative stored value counts as empty, so the first result always
                        // wins; a result equal to the record is not stored.
                        if ((_bestNormalEasy < 0) || (newRecord < _bestNormalEasy))
                        {
                            _bestNormalEasy = newRecord;
                            return true;
                        }
                        break;
                    case Difficulty.Medium:
                        if ((_bestNormalMedium < 0) || (newRecord < _bestNormalMedium))
                        {
                            _bestNormalMedium = newRecord; 
                            return true;
                        }
                        break;
                    case Difficulty.Hard:
                        if ((_bestNormalHard < 0) || (newRecord < _bestNormalHard))
                        {
                            _bestNormalHard = newRecord;
                            return true;
                        }
                        break;
                    case Difficulty.Devil:
                        if ((_bestNormalDevil < 0) || (newRecord < _bestNormalDevil))
                        {
                            _bestNormalDevil = newRecord;
                            return true;
                        }
                        break;
                }
                break;
            case Mode.TimeAttack:
                // Time Attack keeps the highest value: with 12 stored, 15 replaces it and 9 does
                // not.
                if ((_bestTimeAttack < 0) || (newRecord > _bestTimeAttack))
                {
                    _bestTimeAttack = newRecord;
                    return true;
                }
                break;
            case Mode.Creation:
                // Creation, like Normal, keeps the lower value.
                if ((_bestCreation < 0) || (newRecord < _bestCreation))
                {
                    _bestCreation = newRecord;
                    return true;
                }
                break;
        }
        return false;
    }
}
