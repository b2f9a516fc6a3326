/*
 * Steam vent point that hides its listed objects on Awake. When Fart is called, it plays a random
 * variant from its audio storage through its own player and source, and can add a second
 * independent sound. It also exposes VFX properties and a flag that tells callers whether to use
 * them.
 */
using System.Collections.Generic;
using UnityEngine;

public class SteamFartPoint : MonoBehaviour, IPlayAudio
{
    [SerializeField]
    private List<GameObject> _objectsToDisableOnAwake = new List<GameObject>();

    [SerializeField]
    private List<StringFloatPair> _vfxProperties = new List<StringFloatPair>();

    [SerializeField]
    private bool _useCustomVfxProperties;

    [SerializeField]
    private bool _useTwoSounds;

    [SerializeField]
    private AudioPlayer _audioPlayer;

    [SerializeField]
    private AudioSource _audioSource;

    [SerializeField]
    private AudioStorage _audioStorage;

    [SerializeField]
    private AudioPlayer _secondAudioPlayer;

    [SerializeField]
    private AudioSource _secondAudioSource;

    [SerializeField]
    private AudioStorage _secondAudioStorage;

    public List<StringFloatPair> VfxProperties => _vfxProperties;
    public bool UseCustomVfxProperties => _useCustomVfxProperties;

    private void Awake()
    {
        foreach(GameObject gameObject in _objectsToDisableOnAwake) gameObject.SetActive(false);
    }

    public void Fart()
    {
        PlayAudio();
    }

    private void PlayAudio()
    {
        // If any part of the first sound is missing, both sounds are skipped, since the second is
        // reached only after the first.
        if(_audioPlayer == null || _audioSource == null || _audioStorage == null || _audioStorage.AudioDatabase == null) return;

        (this as IPlayAudio).PlayOneShotWithAudioSourceSetting(_audioPlayer, _audioSource, _audioStorage.GetRandomAudioEventVariant());

        // The second sound needs _useTwoSounds and its own complete player, source and storage;
        // otherwise only the first plays.
        if(!_useTwoSounds) return;
        if(_secondAudioPlayer == null || _secondAudioSource == null || _secondAudioStorage == null || _secondAudioStorage.AudioDatabase == null) return;

        (this as IPlayAudio).PlayOneShotWithAudioSourceSetting(_secondAudioPlayer, _secondAudioSource, _secondAudioStorage.GetRandomAudioEventVariant());
    }
}
