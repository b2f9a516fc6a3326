/// <summary>
/// Exposes a single read-only string constant, DOOR_OPEN, for audio lookups.
/// </summary>
public static class DoorAudio
{
    public static readonly string DOOR_OPEN = "f0e7952855fbf9e4ba883f27c118837c";
}
