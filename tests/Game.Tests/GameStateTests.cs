using System;
using System.IO;
using System.Linq;
using ConsoleDebugging;
using SaveSystem;
using Steamworks;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

public class GameStateTests
{
    /// <summary>
    /// Every test of the run saves to a folder of the run's own, removed at its end, so no test
    /// (nor the example program) starts from another's save.
    /// </summary>
    [System.Runtime.CompilerServices.ModuleInitializer]
    internal static void UseAFolderOfThisRun()
    {
        string folder = Path.Combine(Path.GetTempPath(), "chocolate-factory-tests-" + Guid.NewGuid().ToString("N"));
        Environment.SetEnvironmentVariable("GAME_DATA_PATH", folder);
        AppDomain.CurrentDomain.ProcessExit += (_, _) => { if (Directory.Exists(folder)) Directory.Delete(folder, true); };
    }

    private static GameObject Find(string name) => EngineLoop.AllGameObjects().First(item => item.name == name);

    /// <summary>Clicks the debug panel's button with that label on that card.</summary>
    public static void PressDebugButton(string card, string label)
    {
        Object.FindObjectOfType<DebugManager>().Buttons
            .First(button => button.transform.parent.name == card && button.transform.Find("Text").GetComponent<TMP_Text>().text == label)
            .onClick.Invoke();
        InputPlayer.Wait(InputPlayer.FrameLength);
    }

    // G1: the cup put on the shelf and the unlocks of the first quest are saved; the factory
    // built again loads them back; with the save file gone it starts new.
    [Fact]
    public void SavedGameLoadsBackOnTheNextStart()
    {
        string saveFile = Path.Combine(Application.persistentDataPath, "save.json");
        try
        {
            InputPlayer.Play("walk QuestShelf", "look Cup", "press Interaction", "wait 0.3", "look QuestShelf", "press Interaction", "wait 1.5");
            Vector3 onShelf = Find("Cup").transform.position;
            Object.FindObjectOfType<SaveManager>().Save();

            InputPlayer.Play("wait 0.1");
            Assert.True(Vector3.Distance(onShelf, Find("Cup").transform.position) < 0.01f);
            Assert.True(Find("QuestShelf").GetComponent<DropItemTarget>().IsItemAttached);
            Assert.True(Find("OpenDoor").activeSelf);
        }
        finally
        {
            File.Delete(saveFile);
        }

        InputPlayer.Play("wait 0.1");
        Assert.True(Vector3.Distance(new Vector3(0.5f, 0.95f, 2f), Find("Cup").transform.position) < 0.01f);
        Assert.False(Find("OpenDoor").activeSelf);
    }

    // G2: a decoration put on the shelf sets the achievement and counts in the stat; the cup, of
    // another item type, counts in neither.
    [Fact]
    public void ShelvingADecorationSetsTheSteamAchievement()
    {
        SteamUserStats.GetStat("STAT_DECORATIONS_SHELVED", out int before);
        InputPlayer.Play("walk QuestShelf", "look Cup", "press Interaction", "wait 0.3", "look QuestShelf", "press Interaction", "wait 1.5");
        SteamUserStats.GetStat("STAT_DECORATIONS_SHELVED", out int afterCup);
        Assert.Equal(before, afterCup);

        InputPlayer.Run("look Jar", "press Interaction", "wait 0.3", "look QuestShelf", "press Interaction", "wait 1.5");
        SteamUserStats.GetStat("STAT_DECORATIONS_SHELVED", out int afterJar);
        Assert.Equal(before + 1, afterJar);
        SteamUserStats.GetAchievement("ACH_SHELVE_DECORATION", out bool achieved);
        Assert.True(achieved);
    }

    // G3: the debug buttons add money, generate an order, add reputation
    // (its level-up unlocks the balcony) and unlock everything.
    [Fact]
    public void DebugButtonsDoWhatTheySay()
    {
        InputPlayer.Play("wait 0.1");
        FundsManager funds = Object.FindObjectOfType<FundsManager>();
        int before = funds.AvailableFunds;
        PressDebugButton("Money", "100");
        Assert.Equal(before + 100, funds.AvailableFunds);

        PressDebugButton("Orders", "Level Easy");
        Assert.Single(Object.FindObjectOfType<OrdersManager>().GeneratedOrders);

        PressDebugButton("Reputation", "100");
        Assert.Contains("[Reputation] 100", Output.Lines);
        Assert.True(Find("BalconyLight").activeSelf);
        Assert.False(Find("OpenDoor").activeSelf);

        PressDebugButton("Unlocks", "Unlock All WITHOUT Notifications");
        Assert.True(Find("OpenDoor").activeSelf);
        Assert.False(Find("Boards").activeSelf);
    }
}
