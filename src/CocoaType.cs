/// <summary>
/// Variety of cocoa, kept as the CocoaType parameter of a cocoa ingredient.
/// </summary>
public enum CocoaType
{
    None = 0,
    Criollo = 1,
    Forastero = 2,
    Trinitario = 3
}
