/*
 * Wraps the TimeManager's pause and unpause behind a flag, so repeated Pause or Unpause calls pass
 * only the first of each on to it.
 */
using UnityEngine;

public class TimePausingManager : MonoBehaviour, IManager, IServiceLocatorComponent
{
    public ServiceLocator MyServiceLocator { get; set; }

    [ServiceLocatorComponent(true, false)]
    private TimeManager _timeManager;

    private bool _isPaused;

    public void Pause()
    {
        if (_isPaused) return;
        _timeManager.PauseGame();
        _isPaused = true;
    }

    public void Unpause()
    {
        if (!_isPaused) return;
        _isPaused = false;
        _timeManager.UnPauseGame();
    }

    public void CustomReset()
    {
    }
}
