/// <summary>
/// Paper patterns, where each PatternN has the value N minus one.
/// </summary>
public enum PaperPattern
{
    Pattern1 = 0,
    Pattern2 = 1,
    Pattern3 = 2,
    Pattern4 = 3,
    Pattern5 = 4,
    Pattern6 = 5,
    Pattern7 = 6,
    Pattern8 = 7,
    Pattern9 = 8
}
