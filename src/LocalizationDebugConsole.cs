/*
 * Debug panel that adds one button per available localization language; pressing a button makes
 * that language current.
 */
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;

public class LocalizationDebugConsole : VisualDebugger, IServiceLocatorComponent
{
    public override void CustomStart()
    {
        base.CustomStart();
        foreach(string _language in LocalizationManager.GetAllLanguages())
            AddButton(this, (Button button) => ChangeLanguage(_language), "", "", _language);
    }

    private void ChangeLanguage(string language)
    {
        LocalizationManager.CurrentLanguage = language;
    }
}
