/// <summary>
/// Quality profiles Low through VeryHigh, then Custom, numbered implicitly from 0 to 4.
/// </summary>
public enum Profiles
{
    Low,
    Medium,
    High,
    VeryHigh,
    Custom
}
