/// <summary>
/// FOOTSTEPS_GRAVEL holds the same key as GravelFootstepsAudio.FOOTSTEPSGRAVEL and
/// HumanAudio.FOOTSTEPS, but changing one leaves the others unchanged.
/// </summary>
public static class FootstepsAudio
{
    /// <summary>
    /// Footsteps Audio Event
    /// </summary>
    public static readonly string FOOTSTEPS_GRAVEL = "50a545d08a07bfd48bcfc69bc88b3eb6";

    /// <summary>
    /// Footsteps Audio Event
    /// </summary>
    public static readonly string FOOTSTEPS_GRASS = "2efb09078fb63f9408985b56b012a633";

    /// <summary>
    /// Footsteps Audio Event
    /// </summary>
    public static readonly string FOOTSTEPS_WOOD = "cce22fd0d01815147a8c23573f8cccca";
}
