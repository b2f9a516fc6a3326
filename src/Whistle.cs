/*
 * Drives a whistle's visual parameters and looping sound together. Work sets each listed visual
 * parameter to the intensity, or to zero, over _duration and then switches the audio. Turning on
 * restarts a coroutine that raises pitch and volume every frame; turning off replaces it with one
 * that eases them back over _decreasPitchDuration and then stops the sound. Both paths share
 * _audioModifyingCoroutine, so only one of these coroutines runs at a time.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(AudioSource))]
public class Whistle : MonoBehaviour, IPlayAudio
{
	[SerializeField]
	private VisualsController _visualsController;
	[SerializeField]
	private float _duration = 2f;
	[SerializeField]
	private float _decreasPitchDuration = 2f;
	[SerializeField]
	private List<string> _parameterNames;
	private AudioSource _audioSource;
	[SerializeField]
	[Range(.1f, 2f)]
	private float _pitchModifier = 1.001f; 
	[SerializeField]
	[Range(.1f, 2f)]
	private float _pitchMin = 1f;
	[SerializeField]
	[Range(1f, 3f)]
	private float _pitchMax = 3f;
	[SerializeField]
	[Range(.1f, 2f)]
	private float _startVolume = .2f;
	[SerializeField]
	[Range(.1f, 2f)]
	private float _endVolume = 1.3f;
	[SerializeField] 
	private AudioPlayer _audioPlayer;
	[SerializeField] 
	private AudioStorage _audioStorage;


	private bool _shouldPlayAudio;
	private float _originalPitch;
	private Coroutine _audioModifyingCoroutine;

	private void Awake()
	{
		TryGetComponent(out _audioSource);
		// The pitch found on the source at startup is where each run starts and where it returns.
		_originalPitch = _audioSource.pitch;
	}

	public void Work(bool state = true, float intensity = 1f)
	{
		if(_visualsController == null) { return; }
		if(_parameterNames == null || _parameterNames.Count <= 0) { return; }
		_shouldPlayAudio = state;
		foreach(var parameter in _parameterNames)
		{
			_visualsController.SetVisualParameter(parameter, state ? intensity : 0f, _duration);
		}
		ControlAudio(state);
	}

	private IEnumerator IncreasePitch()
	{
		if(!_shouldPlayAudio) { yield break; }
		if(_audioSource == null) { yield break; }

		_audioSource.pitch = _originalPitch;
		_audioSource.volume = _startVolume;

		while(_shouldPlayAudio)
		{
			// Growth is per frame and compounds. At 1.001, pitch climbs from 1 to the cap of 3 in
			// about 1,100 frames and volume from 0.2 to 1.3 in about 1,870, so the rise time
			// depends on frame rate.
			_audioSource.pitch = Mathf.Clamp(_audioSource.pitch * _pitchModifier, _pitchMin, _pitchMax);
			_audioSource.volume = Mathf.Clamp(_audioSource.volume * _pitchModifier, _startVolume, _endVolume);
			yield return null;
		}
	}

	private IEnumerator DecreasePitch(float duration)
	{
		if(_audioSource == null) { yield break; }
		// If the source is not playing, the coroutine ends at once without changing pitch or
		// volume.
		if(!_audioSource.isPlaying) { yield break; }
		var startTime = Time.time;
		var startPitchValue = _audioSource.pitch;
		var startVolumeValue = _audioSource.volume;
		while(Time.time < startTime + duration)
		{
			// val runs from 0 to 1 over the duration. At 1 s of 2 s, pitch and volume are halfway
			// back to the original pitch and the start volume.
			var val = (Time.time - startTime) / duration;
			_audioSource.pitch = Mathf.Lerp(startPitchValue, _originalPitch, val);
			_audioSource.volume = Mathf.Lerp(startVolumeValue, _startVolume,val);

			yield return null;
		}
		_shouldPlayAudio = false;
		((IPlayAudio)this).StopAudio(_audioPlayer, _audioSource);
		_audioSource.pitch = _originalPitch;
	}

	private void ControlAudio(bool state)
	{
		if (state)
		{
			_shouldPlayAudio = true; 
			if(_audioModifyingCoroutine != null) { StopCoroutine(_audioModifyingCoroutine); }
			// StartCoroutine runs IncreasePitch up to its first yield at once, so pitch and volume
			// are reset before PlayAudio starts the sound.
			_audioModifyingCoroutine = StartCoroutine(IncreasePitch());
			((IPlayAudio)this).PlayAudio(_audioPlayer, _audioSource, _audioStorage);
			
		}
		else
		{
			if(_audioModifyingCoroutine != null) { StopCoroutine(_audioModifyingCoroutine); }
			_audioModifyingCoroutine = StartCoroutine(DecreasePitch(_decreasPitchDuration));
		}
	}
}
