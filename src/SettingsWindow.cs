using UnityEngine;

/// <summary>
/// One window of the settings menu (graphics, general, audio...), holding the settings under it.
/// </summary>
public class SettingsWindow : MonoBehaviour
{
    /// <summary>
    /// Saves every setting of the window, shown or not, as its current value.
    /// </summary>
    public void ForceSave()
    {
        SettingsTab.CallOnSettings(this, nameof(ISetting<int>.SaveSetting));
    }
}
