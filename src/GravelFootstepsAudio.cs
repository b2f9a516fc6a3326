/// <summary>
/// Same key as FootstepsAudio.FOOTSTEPS_GRAVEL, but the two are separate fields.
/// </summary>
public static class GravelFootstepsAudio
{
    /// <summary>
    /// Footsteps Audio Event
    /// </summary>
    public static readonly string FOOTSTEPSGRAVEL = "50a545d08a07bfd48bcfc69bc88b3eb6";
}
