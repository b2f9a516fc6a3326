/*
 * Holds inspector settings for a group of VisualEffect components. The group is driven either by a
 * float parameter or by start and stop events. Public properties give read-only access to the
 * stored values, and outside code can keep a running coroutine in PlaybackCoroutine. The two
 * private change handlers keep the modes exclusive. Turning one mode on turns the other off.
 * Turning one mode off turns the other on and clears the change toggles of the mode being turned
 * off.
 */
using UnityEngine;
using UnityEngine.VFX;
using System.Collections.Generic;

[System.Serializable]
public class VfxObject
{
    // UI Settings
    [SerializeField]
    private bool _isParameterOperated = false;
    [SerializeField]
    private bool _isEventsOperated = false;
    [SerializeField]
    private bool _changeParameterName = false;
    [SerializeField]
    private bool _changeParameterValue = false;
    [SerializeField]
    private bool _changeTimeToTargetValue = false;
    [SerializeField]
    private bool _changeStartEventName = false;
    [SerializeField]
    private bool _changeStopEventName = false;
    [SerializeField]
    private bool _changePlaybackDuration = false;
    [SerializeField]
    private bool _changePlaybackDelay = false;
    // Visuals Settings
    [SerializeField]
    private List<VisualEffect> _visualEffects;
    // Common Settings
    [SerializeField]
    private float _playbackDelay = 0f;
    [SerializeField]
    private string _startEventName = "OnPlay";
    [SerializeField]
    private string _stopEventName = "OnStop";
    [SerializeField]
    private string _parameterName = "Intensity";
    [SerializeField]
    private float _playbackDuration = -1f;
    [SerializeField]
    private float _parameterValue = 1f;
    [SerializeField]
    private float _timeToTargetValue = 5f;


    public bool IsParameterOperated => _isParameterOperated;
    public bool IsEventsOperated => _isEventsOperated;
    public List<VisualEffect> Effects => _visualEffects;
    public string StartEventName => _startEventName;
    public string StopEventName => _stopEventName;
    public string ParameterName => _parameterName;
    public float PlaybackDuration => _playbackDuration;
    public float PlaybackDelay => _playbackDelay;
    public float ParameterValue => _parameterValue;
    public float TimeToTargetValue => _timeToTargetValue;
    public Coroutine PlaybackCoroutine { get; set; }
    private void OnParameterOperationChanged()
    {
        // Turning parameter mode on only turns event mode off; no toggles are cleared in this
        // branch.
        if (_isParameterOperated == true)
        {
            _isEventsOperated = false;
        }
        else
        {
            // Turning parameter mode off switches to event mode and clears five toggles. These
            // include the playback duration and delay toggles, which event mode also uses.
            _isEventsOperated = true;
            _changeParameterName = false;
            _changeParameterValue = false;
            _changeTimeToTargetValue = false;
            _changePlaybackDuration = false;
            _changePlaybackDelay = false;
        }
    }

    private void OnEventsOperationChanged()
    {
        // Turning event mode on only turns parameter mode off and leaves every toggle as it is.
        if (_isEventsOperated == true)
        {
            _isParameterOperated = false;
        }
        else
        {
            // This branch mirrors the parameter handler: it clears the event-side toggles, again
            // including the shared playback duration and delay toggles.
            _isParameterOperated = true;
            _changeStartEventName = false;
            _changeStopEventName = false;
            _changePlaybackDuration = false;
            _changePlaybackDelay = false;
        }
    }
}
