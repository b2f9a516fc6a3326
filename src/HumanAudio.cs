/// <summary>
/// Despite the general name, this holds the gravel footsteps key.
/// </summary>
public static class HumanAudio
{
    /// <summary>
    /// Footsteps Audio Event
    /// </summary>
    public static readonly string FOOTSTEPS = "50a545d08a07bfd48bcfc69bc88b3eb6";
}
