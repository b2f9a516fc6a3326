/// <summary>
/// Role of a colour in the shared palette of VisualsManager.
/// </summary>
public enum ColorType
{
    None = 0,
    Success = 1,
    Warning = 2,
    Error = 3,
    Info = 4,
    Parameter = 5,
    Epic = 6,
    Legendary = 7
}
