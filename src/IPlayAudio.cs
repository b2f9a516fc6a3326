using UnityEngine;

/// <summary>
/// Lets an object play its sounds through an audio player: each call is skipped when the player,
/// the source or the sound is missing. Called through the interface, as in
/// ((IPlayAudio)this).PlayAudio(...).
/// </summary>
public interface IPlayAudio
{
    /// <summary>
    /// Plays a random variant of the storage's event. With stopAudio the source is stopped first,
    /// so sounds do not overlap; without it a loop already playing goes on.
    /// </summary>
    void PlayAudio(AudioPlayer audioPlayer, AudioSource audioSource, AudioStorage audioStorage, bool stopAudio = false)
    {
        if (audioPlayer == null || audioSource == null || audioStorage == null || audioStorage.AudioDatabase == null)
            return;

        if (stopAudio)
            audioPlayer.StopAudio(audioSource);

        audioPlayer.PlayEvent(audioStorage.GetRandomAudioEventVariant(), audioSource);
    }

    /// <summary>
    /// Sets the player's volume (0 to 1) before playing.
    /// </summary>
    void PlayAudio(AudioPlayer audioPlayer, AudioSource audioSource, AudioStorage audioStorage, float volume)
    {
        if (audioPlayer == null)
            return;

        audioPlayer.Volume = volume;
        PlayAudio(audioPlayer, audioSource, audioStorage);
    }

    void StopAudio(AudioPlayer audioPlayer, AudioSource audioSource)
    {
        if (audioPlayer == null || audioSource == null)
            return;

        audioPlayer.StopAudio(audioSource);
    }

    void PauseAudio(AudioPlayer audioPlayer, AudioSource audioSource)
    {
        if (audioPlayer == null || audioSource == null)
            return;

        audioPlayer.PauseAudio(audioSource);
    }

    void PlayOneShot(AudioPlayer audioPlayer, AudioSource audioSource, AudioEventVariant audioEventVariant)
    {
        if (audioPlayer == null || audioSource == null || audioEventVariant == null)
            return;

        audioPlayer.PlayOneShot(audioEventVariant, audioSource);
    }

    void PlayOneShotWithAudioSourceSetting(AudioPlayer audioPlayer, AudioSource audioSource, AudioEventVariant audioEventVariant)
    {
        if (audioPlayer == null || audioSource == null || audioEventVariant == null)
            return;

        audioPlayer.PlayOneShotWithAudioSourceSetting(audioEventVariant, audioSource);
    }

    /// <summary>
    /// Meant for every input frame: a sound plays only on every interval-th call.
    /// </summary>
    void PlayIntervalAudio(int interval, AudioPlayer audioPlayer, AudioSource audioSource, AudioStorage audioStorage)
    {
        if (audioPlayer == null || audioSource == null || audioStorage == null || audioStorage.AudioDatabase == null)
            return;

        audioPlayer.PlayAtIntervals(interval, audioStorage.GetRandomAudioEventVariant(), audioSource);
    }
}
