/*
 * Routes a set of AudioSources to the mixer group of the current location. After CustomAwake
 * subscribes to LocationChecker, each location change reassigns the output group of every source.
 */
using UnityEngine;
using Sirenix.Utilities;
using UnityEngine.Audio;

public class AudioProjector : MonoBehaviour, IServiceLocatorComponent, IAwake
{
    [SerializeField] private AudioSource[] _audioSources;

    [ServiceLocatorComponent] [SerializeField] private LocationChecker _locationChecker;

    public ServiceLocator MyServiceLocator { get; set; }

    public void CustomAwake()
    {
        // No group is applied until the first change event arrives after this subscription.
        _locationChecker.OnLocationChange += OnLocationChange;
    }

    public void SetAudioMixerGroup(AudioMixerGroup mixerGroup)
    {
        _audioSources.ForEach(audioSource => audioSource.outputAudioMixerGroup = mixerGroup);
    }
    
    private void OnLocationChange(LocationSettings locationSettings)
    {
        // Null settings leave the current routing untouched.
        if (locationSettings == null)
        {
            return;
        }
        
        SetAudioMixerGroup(locationSettings.LocationInfo.AudioMixerGroup);
    }
}
