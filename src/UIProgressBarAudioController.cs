/*
 * Ties an audio loop to a UI progress bar. Enabling starts playback through IPlayAudio and
 * disabling stops it. Each frame, the volume follows the image's fill amount.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIProgressBarAudioController : MonoBehaviour, IPlayAudio
{
    [SerializeField] private AudioPlayer _audioPlayer;
    [SerializeField] private AudioSource _audioSource;
    [SerializeField] private AudioStorage _audioStorage;
    [SerializeField] private Image _mainImage;

    private void Update()
    {
        HandleAudioVolume();
    }

    private void OnEnable()
    {
        PlayAudio();
    }

    private void OnDisable()
    {
        StopAudio();
    }

    private void HandleAudioVolume()
    {
        // Fill amount and volume both run from 0 to 1, so a half-filled bar plays at half volume.
        _audioSource.volume = _mainImage.fillAmount;
    }

    private void PlayAudio()
    {
        ((IPlayAudio)this).PlayAudio(_audioPlayer, _audioSource, _audioStorage, true);
    }

    private void StopAudio()
    {
        ((IPlayAudio)this).StopAudio(_audioPlayer, _audioSource);
    }
}
