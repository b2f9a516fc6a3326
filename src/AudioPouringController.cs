/*
 * Plays or stops a pouring sound on a given AudioSource. It asks AudioPouringManager for a variant
 * that matches the ingredients inside and hands that variant to AudioPlayer.
 */
using System.Collections.Generic;
using UnityEngine;

public class AudioPouringController : MonoBehaviour, IServiceLocatorComponent
{
    [ServiceLocatorComponent] [SerializeField] private AudioPouringManager _audioPouringManager;

    [ServiceLocatorComponent] [SerializeField] private AudioPlayer _audioPlayer;

    public ServiceLocator MyServiceLocator { get; set; }

    public void PlaySound(AudioSource audioSource, List<IngredientParameters> ingredientsInside)
    {
        // Without a source or at least one ingredient there is nothing to play, so the manager is
        // never called with an empty list.
        if (audioSource == null || ingredientsInside == null || ingredientsInside.Count <= 0)
        {
            return;
        }
        
        AudioEventVariant audio = _audioPouringManager.GetAudioEventVariant(ingredientsInside);

        if (audio == null)
        {
            // No pouring audio set for this parameters yet.
            return;
        }

        // The null-conditional skips playback when no AudioPlayer is assigned.
        _audioPlayer?.PlayEvent(audio, audioSource);
    }

    public void StopSound(AudioSource audioSource)
    {
        _audioPlayer?.StopAudio(audioSource);
    }
} 
