/*
 * Keeps game time. UpdateTimer adds frame time only while active, and AddTime grows a separate
 * time budget. GetCurrentTimeToDisplay counts up in normal modes and shows budget minus elapsed in
 * Time Attack; the two raw values are exposed for saving.
 */
using UnityEngine;

public class Timer {
    private float _elapsedGameTime;
    private float _timeToSubstract;

    private bool _timerActive = true;

    public Timer()
    {
    }

    public void UpdateTimer(float timeToAdd)
    {
        if (_timerActive)
        {
            _elapsedGameTime += timeToAdd;
        }
    }

    public void AddTime(float time)
    {
        _timeToSubstract += time;
    }

    public float GetCurrentTimeToDisplay()
    {
        if(ApplicationModel.Mode == Mode.TimeAttack)
        {
            float timeLeft = _timeToSubstract - _elapsedGameTime;
            // Floored at zero, e.g. a budget of 60 with 75 elapsed shows 0.
            return timeLeft < 0f ? 0f : timeLeft;
        }
        else
        {
            return _elapsedGameTime;
        }
    }

    public void Reset()
    {
        _elapsedGameTime = 0f;
        _timeToSubstract = 0f;
        _timerActive = true;
    }

    public void SetActive(bool active)
    {
        _timerActive = active;
    }

    internal bool IsActive()
    {
        return _timerActive;
    }

    public float GetElapsedTimeForSave()
    {
        return _elapsedGameTime;
    }

    public float GetTimeToSubstractForSave()
    {
        return _timeToSubstract;
    }
}
