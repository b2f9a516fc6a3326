using UnityEngine;

/// <summary>
/// A space of the world with its own sound, such as a room; the audio mixer manager lists them.
/// </summary>
public class AudioSpace : MonoBehaviour
{
}
