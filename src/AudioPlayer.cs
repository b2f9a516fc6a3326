using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Plays audio event variants on the audio sources it is handed, scaled by its own volume. A
/// looping variant plays as the source's clip; any other plays as a one-shot, so quick repeats
/// overlap until the source is stopped.
/// </summary>
public class AudioPlayer : MonoBehaviour, IServiceLocatorComponent
{
    [SerializeField, Range(0f, 1f)] private float _volume = 1f;

    private readonly HashSet<AudioSource> _usedSources = new HashSet<AudioSource>();
    private readonly Dictionary<AudioSource, int> _intervalCalls = new Dictionary<AudioSource, int>();

    public ServiceLocator MyServiceLocator { get; set; }

    public float Volume
    {
        get => _volume;
        set => _volume = Mathf.Clamp01(value);
    }

    /// <summary>
    /// A looping variant already playing on the source keeps playing and only takes the current
    /// volume; a paused one resumes.
    /// </summary>
    public void PlayEvent(AudioEventVariant audioEventVariant, AudioSource audioSource)
    {
        if (audioEventVariant == null || audioSource == null || audioEventVariant.Clip == null)
            return;

        _usedSources.Add(audioSource);

        if (!audioEventVariant.Loop)
        {
            PlayOneShot(audioEventVariant, audioSource);
            return;
        }

        audioSource.volume = audioEventVariant.Volume * _volume;
        if (audioSource.clip == audioEventVariant.Clip && audioSource.loop)
        {
            if (audioSource.isPlaying)
                return;
            audioSource.UnPause();
            if (audioSource.isPlaying)
                return;
        }

        audioSource.clip = audioEventVariant.Clip;
        audioSource.loop = true;
        audioSource.pitch = audioEventVariant.Pitch;
        audioSource.Play();
    }

    /// <summary>
    /// Plays with the source's own pitch; the variant's volume scales the source's volume.
    /// </summary>
    public void PlayOneShot(AudioEventVariant audioEventVariant, AudioSource audioSource)
    {
        if (audioEventVariant == null || audioSource == null || audioEventVariant.Clip == null)
            return;

        _usedSources.Add(audioSource);
        audioSource.PlayOneShot(audioEventVariant.Clip, audioEventVariant.Volume * _volume);
    }

    /// <summary>
    /// Sets the source's volume and pitch from the variant first, then plays it as a one-shot.
    /// </summary>
    public void PlayOneShotWithAudioSourceSetting(AudioEventVariant audioEventVariant, AudioSource audioSource)
    {
        if (audioEventVariant == null || audioSource == null || audioEventVariant.Clip == null)
            return;

        _usedSources.Add(audioSource);
        audioSource.volume = audioEventVariant.Volume * _volume;
        audioSource.pitch = audioEventVariant.Pitch;
        audioSource.PlayOneShot(audioEventVariant.Clip);
    }

    /// <summary>
    /// Meant to be called on every input frame: plays on the first call and then on every
    /// interval-th call for the same source. An interval of 1 or less plays every time.
    /// </summary>
    public void PlayAtIntervals(int interval, AudioEventVariant audioEventVariant, AudioSource audioSource)
    {
        if (audioSource == null)
            return;

        _intervalCalls.TryGetValue(audioSource, out int calls);
        _intervalCalls[audioSource] = calls + 1;

        if (interval <= 1 || calls % interval == 0)
            PlayEvent(audioEventVariant, audioSource);
    }

    public void PauseAudio(AudioSource audioSource)
    {
        if (audioSource == null)
            return;

        audioSource.Pause();
    }

    /// <summary>
    /// Also restarts the interval count of the source.
    /// </summary>
    public void StopAudio(AudioSource audioSource)
    {
        if (audioSource == null)
            return;

        audioSource.Stop();
        _intervalCalls.Remove(audioSource);
    }

    /// <summary>
    /// Stops every source this player has played on.
    /// </summary>
    public void StopAll()
    {
        foreach (AudioSource audioSource in _usedSources)
        {
            if (audioSource != null)
                audioSource.Stop();
        }

        _intervalCalls.Clear();
    }
}
