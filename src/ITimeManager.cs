/*
 * Pauses and unpauses the game, returns scaled and unscaled delta time, and raises an event when
 * the pause state changes.
 */
using System;

public interface ITimeManager
{
    void PauseGame();
    void UnPauseGame();
    float GetDeltaTime();
    float GetUnscaledDeltaTime();
    event Action<bool> OnGamePaused;
}
