using System;
using System.IO;
using System.Linq;
using Steamworks;
using UnityEngine;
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

    /// <summary>Clicks the debug panel's button with that label on that card.</summary>
    public static void PressDebugButton(string card, string label) => InputPlayer.Run($"click {card}/{label}");

    private static GameObject Find(string name) => EngineLoop.AllGameObjects().First(item => item.name == name);

    private static int Amount(string name) => Find(name).GetComponent<IngredientContainer>().Amount.Value;

    // G1: run 1 throws the rubbish away, earns money, grinds the mortar, finishes the first quest,
    // fills the mug at the dispenser, refills the dispenser for 10 $ and quits; run 2 loads the
    // same funds, reputation, quest and mortar, the mug with its sugar back on the dispenser's spot
    // and the full dispenser, with no rubbish and no second reward. With the save gone the
    // factory starts new.
    [Fact]
    public void QuittingSavesTheGameAndTheNextStartLoadsIt()
    {
        string saveFile = Path.Combine(Application.persistentDataPath, "save.json");
        try
        {
            InputPlayer.Play(new[] { "look Rubbish", "press Interaction", "wait 0.3", "look GarbageCan", "press Interaction", "wait 0.5", "click Money/100",
                "walk QuestShelf", "look Cup", "press Interaction", "wait 0.3", "look QuestShelf", "press Interaction", "wait 1.5",
                "walk Mortar", "look Pestle", "axis Look Horizontal 1", "axis Look Vertical 1", "hold Interaction 2.6",
                "axis Look Horizontal 0", "axis Look Vertical 0" }
                .Concat(Making.Use("Mug", 0.3f)).Concat(Making.Use("DispenserSpot", 1.2f)).Concat(Making.Tip("DispenserTap", 0.5f, 1f))
                .Concat(Making.Use("Dispenser")).Append("click Yes").ToArray());
            int mug = Amount("Mug");
            InputPlayer.Run("quit");

            InputPlayer.Play("wait 0.5");
            Assert.Equal(new[] { "[Funds] 1090 $", "[Reputation] 100", "[Quest] Open the steam valve" }, Output.Lines.Where(line => line.StartsWith("[Funds]") || line.StartsWith("[Reputation]") || line.StartsWith("[Quest]")));
            Assert.Equal(Consistency.Coarse, Object.FindObjectOfType<Mortar>().IngredientsParameters.Single().Consistency);
            Assert.DoesNotContain(EngineLoop.AllGameObjects(), item => item.name == "Rubbish");
            Assert.True(Find("QuestShelf").GetComponent<DropItemTarget>().IsItemAttached);
            Assert.InRange(mug, 1, 39);
            Assert.Equal(mug, Amount("Mug"));
            Assert.Equal(100, Amount("Dispenser"));
            Assert.True(Find("DispenserSpot").GetComponent<DropItemTarget>().IsItemAttached);
        }
        finally
        {
            File.Delete(saveFile);
        }

        InputPlayer.Play("wait 0.1");
        Assert.Contains("[Quest] Stock the shelf", Output.Lines);
        Assert.Contains(EngineLoop.AllGameObjects(), item => item.name == "Rubbish");
    }

    // G1: what the debug panel unlocks is unlocked again after a quit and a new start, each of
    // several objects of one upgrade type (here the objects of no type) included.
    [Fact]
    public void UnlockedObjectsStayUnlockedOverAQuit()
    {
        string saveFile = Path.Combine(Application.persistentDataPath, "save.json");
        try
        {
            InputPlayer.Play("click Unlocks/Unlock All WITHOUT Notifications", "wait 0.5");
            InputPlayer.Run("quit");

            InputPlayer.Play("wait 0.5");
            Assert.All(EngineLoop.AllGameObjects().Select(item => item.GetComponent<Unlockable>()).Where(unlockable => unlockable != null),
                unlockable => Assert.True(unlockable.IsUnlocked, unlockable.name));
        }
        finally
        {
            File.Delete(saveFile);
        }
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
        InputPlayer.Run("click Money/100");
        Assert.Equal(before + 100, funds.AvailableFunds);

        InputPlayer.Run("click Orders/Level Easy");
        Assert.Single(Object.FindObjectOfType<OrdersManager>().GeneratedOrders);

        InputPlayer.Run("click Reputation/100");
        Assert.Contains("[Reputation] 100", Output.Lines);
        Assert.True(Find("BalconyLight").activeSelf);
        Assert.False(Find("OpenDoor").activeSelf);

        InputPlayer.Run("click Unlocks/Unlock All WITHOUT Notifications");
        Assert.True(Find("OpenDoor").activeSelf);
        Assert.False(Find("Boards").activeSelf);
    }
}
