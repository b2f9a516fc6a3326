using System.Collections.Generic;
using I2.Loc;
using TMPro;
using UnityEngine;

/// <summary>
/// The game's language, stored as its index among the enabled languages (the order the language
/// dropdowns list them in) and kept in PlayerPrefs.
/// </summary>
public class LanguageSetting : MonoBehaviour, ISetting<int>
{
    [SerializeField] private TMP_Dropdown _dropdown;

    public SettingName Name { get; set; } = SettingName.Language;
    public int CurrentValue { get; set; }
    public int DefaultValue { get; set; }
    public int SavedValue { get; set; }
    public bool CanSetToDefault { get; set; } = true;

    private static List<string> Languages => LocalizationManager.GetAllLanguages(true);

    public void Initialize(SettingsTab tab)
    {
        if (_dropdown != null)
        {
            _dropdown.ClearOptions();
            _dropdown.AddOptions(Languages);
        }

        LoadSetting();
    }

    /// <summary>
    /// Called by the dropdown when the player picks a language.
    /// </summary>
    public void OnValueChanged()
    {
        if (_dropdown != null)
            SetCurrentValue(_dropdown.value);
    }

    public void SetCurrentValue(int value)
    {
        CurrentValue = value;
    }

    /// <summary>
    /// An index outside the language list changes nothing.
    /// </summary>
    public void Apply()
    {
        List<string> languages = Languages;
        if (CurrentValue >= 0 && CurrentValue < languages.Count)
            LocalizationManager.CurrentLanguage = languages[CurrentValue];
    }

    public void LoadSetting()
    {
        SavedValue = PlayerPrefs.GetInt(Name.ToString(), DefaultValue);
        ForceChangeSetting(SavedValue);
    }

    public bool HasChanged()
    {
        return CurrentValue != SavedValue;
    }

    public void SaveSetting()
    {
        SavedValue = CurrentValue;
        PlayerPrefs.SetInt(Name.ToString(), SavedValue);
    }

    /// <summary>
    /// Takes the value, shows it and applies it at once; it is saved only by SaveSetting.
    /// </summary>
    public void ForceChangeSetting(int value)
    {
        SetCurrentValue(value);
        if (_dropdown != null)
            _dropdown.SetValueWithoutNotify(value);
        Apply();
    }
}
