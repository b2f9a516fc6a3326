/// <summary>
/// Event keys for the button hover and tablet opening sounds.
/// </summary>
public static class UIAudio
{
    /// <summary>
    /// Hover Button Audio Event
    /// </summary>
    public static readonly string UI_HOVER_BUTTON_HOVER_AUDIO_EVENT = "b4effa767efcdd54ea0adbacf446aa41";

    /// <summary>
    /// OpenTablet Audio Event
    /// </summary>
    public static readonly string UI_OPEN_TABLET_AUDIO_EVENT = "37069445580335f4993ae14523ce5f7a";
}
