/// <summary>
/// An AudioSpace subtype that adds no members or behaviour of its own.
/// </summary>
public class WorldAudioSpace : AudioSpace
{

}
