/// <summary>
/// Two interaction modes: Gameplay is 0 and BuildMode is 1.
/// </summary>
public enum InteractionMode
{
    Gameplay = 0,
    BuildMode = 1,
}
