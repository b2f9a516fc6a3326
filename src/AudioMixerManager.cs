/*
 * A service-locator component that holds an inspector-assigned array of AudioSpace references,
 * which is empty by default.
 */
using UnityEngine;

public class AudioMixerManager : MonoBehaviour, IServiceLocatorComponent
{
    [SerializeField] private AudioSpace[] _audioSpaces = new AudioSpace[0];

    public ServiceLocator MyServiceLocator { get; set; }

}
