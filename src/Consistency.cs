/// <summary>
/// How finely an ingredient is ground, from whole pieces up; grinding raises it one step at a
/// time, so the order of the values matters.
/// </summary>
public enum Consistency
{
    None = 0,
    Whole = 1,
    Coarse = 2,
    Medium = 3,
    Fine = 4,
    VeryFine = 5,
    /// <summary>
    /// Accepts any consistency when a machine setting is not checked.
    /// </summary>
    Unlimited = 6
}
