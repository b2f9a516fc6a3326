/*
 * Caches this object's AudioSource during CustomAwake and exposes it read-only; the property is
 * null until then.
 */
using UnityEngine;

public class UIAudioSource : MonoBehaviour, IAwake, IServiceLocatorComponent
{
    public ServiceLocator MyServiceLocator { get; set; }
    public AudioSource AudioSource
    {
        get { return _audioSource; }
    }

    private AudioSource _audioSource;

    public void CustomAwake()
    {
        _audioSource = GetComponent<AudioSource>();
    }
}
