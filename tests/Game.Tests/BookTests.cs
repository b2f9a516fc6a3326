using System.Linq;
using I2.Loc;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class BookTests
{
    private static T Find<T>(string name) where T : Component =>
        EngineLoop.AllGameObjects().First(item => item.name == name).GetComponent<T>();

    // B4: the welcome window preselects the device's language, applies it, and once accepted is not shown again.
    [Theory]
    [InlineData(SystemLanguage.German, "German (DE)")]
    [InlineData(SystemLanguage.Italian, "English")] // not offered: falls back
    public void WelcomeWindowPicksTheDeviceLanguageOnce(SystemLanguage device, string expected)
    {
        PlayerPrefs.DeleteAll();
        Application.systemLanguage = device;
        InputPlayer.Play("wait 0.1");
        GameObject welcome = EngineLoop.AllGameObjects().First(item => item.name == "Welcome Window");
        Assert.True(welcome.activeSelf);
        Assert.Equal(expected, LocalizationManager.CurrentLanguage);

        Find<Button>("Accept").onClick.Invoke();
        Assert.False(welcome.activeSelf);
        Assert.Equal(FactoryScene.Languages.IndexOf(expected), PlayerPrefs.GetInt("Language"));

        InputPlayer.Play("wait 0.1");
        Assert.False(EngineLoop.AllGameObjects().First(item => item.name == "Welcome Window").activeSelf);
        PlayerPrefs.DeleteAll();
        Application.systemLanguage = SystemLanguage.English;
    }
}
