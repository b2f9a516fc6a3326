/// <summary>
/// Implicit values: Current is 0, Default is 1, Style1 to Style16 are 2 to 17, None is 18 and Old
/// is 19.
/// </summary>
public enum MaterialType
{
    Current,
    Default,
    Style1,
    Style2,
    Style3,
    Style4,
    Style5,
    Style6,
    Style7,
    Style8,
    Style9,
    Style10,
    Style11,
    Style12,
    Style13,
    Style14,
    Style15,
    Style16,
    None,
    Old
}
