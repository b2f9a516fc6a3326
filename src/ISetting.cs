/// <summary>
/// Setting of type T that keeps current, default and saved values, with apply, load, save,
/// change-check and tab initialization operations.
/// </summary>
public interface ISetting<T>
{
    SettingName Name { get; set;}
    T CurrentValue { get; set; }
    T DefaultValue { get; set; }
    T SavedValue { get; set; }
    bool CanSetToDefault { get; set; }

    void OnValueChanged();
    void SetCurrentValue(T value);
    void Apply();
    void LoadSetting();
    void Initialize(SettingsTab tab);
    bool HasChanged();
    void SaveSetting();
}
