/// <summary>
/// Settings tabs: GraphicsTab is 0 and GeneralTab is 1.
/// </summary>
public enum SettingsTabName
{
    GraphicsTab = 0,
    GeneralTab = 1
}
