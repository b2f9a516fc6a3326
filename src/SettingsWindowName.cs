/// <summary>
/// Settings windows, from GraphicsWindow at 0 to DifficultyWindow at 3.
/// </summary>
public enum SettingsWindowName
{
    GraphicsWindow = 0,
    GeneralWindow = 1,
    AudioWindow = 2,
    DifficultyWindow = 3
}
