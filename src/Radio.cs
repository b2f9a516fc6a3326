using UnityEngine;

/// <summary>
/// The factory radio: of the RadioStation objects under it only the current one is heard.
/// </summary>
public class Radio : MonoBehaviour, IServiceLocatorComponent
{
    private RadioStation[] _stations;
    private int _currentStation;

    public ServiceLocator MyServiceLocator { get; set; }

    private void Start()
    {
        _stations = GetComponentsInChildren<RadioStation>(true);
        for (int i = 0; i < _stations.Length; i++)
        {
            if (i == _currentStation)
                _stations[i].UnMuteRadioStation();
            else
                _stations[i].MuteRadioStation();
        }
    }

    /// <summary>
    /// Switches to the next station, after the last back to the first.
    /// </summary>
    public void ChangeRadioStation()
    {
        if (_stations == null || _stations.Length == 0)
            return;

        _stations[_currentStation].MuteRadioStation();
        _currentStation = (_currentStation + 1) % _stations.Length;
        _stations[_currentStation].UnMuteRadioStation();
    }
}
