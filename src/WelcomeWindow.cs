/*
 * Shows a first-run language picker. On enable it hides itself if the Welcome preference is 1.
 * Otherwise it fills the dropdown with the localization languages, preselects the one matching the
 * device language, and applies it at the end of the frame. Accepting stores the preference so the
 * window stays hidden on later runs, passes the choice to LanguageSetting, and makes every
 * settings window under the settings menu save.
 */
using System.Collections;
using System.Collections.Generic;
using I2.Loc;
using TMPro;
using UnityEngine;

public class WelcomeWindow : MonoBehaviour {
    [SerializeField]
    private TMP_Dropdown _settingDropdown;
    [SerializeField]
    private LanguageSetting _languageSettings;
    [SerializeField]
    private SettingsMenuUI _settingsMenu;

    private LanguageConverter _languageConverter = new LanguageConverter();
    private List<string> _languages;

    private void OnEnable() {
        // A missing key reads as 0, so the window appears on a first run.
        if(PlayerPrefs.GetInt("Welcome") == 1) {
            Deactivate();
            return;
        }
        Initialize();
    }

    private void Initialize() {
        _languages = LocalizationManager.GetAllLanguages(true);
        _settingDropdown.ClearOptions();
        _settingDropdown.AddOptions(_languages);
        // SetValueWithoutNotify keeps the dropdown's change handlers from firing during setup.
        _settingDropdown.SetValueWithoutNotify(GetDefaultLanguage());
        StartCoroutine(DelayLanguageChange());
    }

    private IEnumerator DelayLanguageChange() {
        yield return new WaitForEndOfFrame();
        // The dropdown index maps straight into _languages, because the options were built from
        // that list.
        LocalizationManager.CurrentLanguage = _languages[_settingDropdown.value];
    }

    public void OnAccept() {
        PlayerPrefs.SetInt("Welcome", 1);
        _languageSettings.ForceChangeSetting(_settingDropdown.value);
        ForceSaveSettings();
        Deactivate();
    }

    private void ResetPlayerPrefs() {
        PlayerPrefs.SetInt("Welcome", 0);
    }

    public int GetDefaultLanguage() {
        var list = LocalizationManager.GetAllLanguages(true);
        string defaultLanguage = list.Find((string language) => {
            return language == _languageConverter.GetDeviceLanguage(Application.systemLanguage);
        });
        if(!string.IsNullOrEmpty(defaultLanguage)) {
            return list.IndexOf(defaultLanguage);
        }
        // Falls back to index 1 when no language matches the device language.
        return 1;
    }

    private void ForceSaveSettings() {
        // Passing true includes inactive children, so hidden settings windows also save.
        var settingsWindows = _settingsMenu.GetComponentsInChildren<SettingsWindow>(true);
        foreach(var window in settingsWindows) {
            window.ForceSave();
        }
    }

    private void Deactivate() {
        this.gameObject.SetActive(false);
    }
}
