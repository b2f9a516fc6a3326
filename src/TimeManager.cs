using System;
using UnityEngine;

/// <summary>
/// Pauses and resumes the game through the time scale; unscaled time keeps running for menus.
/// </summary>
public class TimeManager : MonoBehaviour, ITimeManager, IServiceLocatorComponent
{
    public ServiceLocator MyServiceLocator { get; set; }

    public event Action<bool> OnGamePaused;

    private float _timeScaleBeforePause = 1f;
    private bool _isPaused;

    /// <summary>
    /// The scale in force before the pause is restored on UnPauseGame; a second pause does
    /// nothing.
    /// </summary>
    public void PauseGame()
    {
        if (_isPaused)
            return;
        _isPaused = true;
        _timeScaleBeforePause = Time.timeScale;
        Time.timeScale = 0f;
        OnGamePaused?.Invoke(true);
    }

    public void UnPauseGame()
    {
        if (!_isPaused)
            return;
        _isPaused = false;
        Time.timeScale = _timeScaleBeforePause;
        OnGamePaused?.Invoke(false);
    }

    public float GetDeltaTime() => Time.deltaTime;

    public float GetUnscaledDeltaTime() => Time.unscaledDeltaTime;
}
