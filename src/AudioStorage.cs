/*
 * Component holding one inspector-assigned AudioEvent and a Stairs flag, with a helper that
 * returns a random variant from that event.
 */
using UnityEngine;

public class AudioStorage : MonoBehaviour, IServiceLocatorComponent
{
    [SerializeField] private AudioEvent _audioDatabase;
    public AudioEvent AudioDatabase => _audioDatabase;

    [field: SerializeField] public bool Stairs { get; set; } = false;

    public ServiceLocator MyServiceLocator { get; set; }

    public void Start()
    {
    }

    /// <summary>
    /// The integer Random.Range excludes its max, so any entry in EntryList can be returned.
    /// </summary>
    public AudioEventVariant GetRandomAudioEventVariant()
    {
        return _audioDatabase.EntryList[Random.Range(0, _audioDatabase.EntryList.Count)];
    }
}
