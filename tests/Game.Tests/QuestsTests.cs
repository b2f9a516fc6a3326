using System.Linq;
using TMPro;
using UnityEngine;
using Xunit;

public class QuestsTests
{
    private static GameObject Find(string name) => EngineLoop.AllGameObjects().First(item => item.name == name);
    private static string QuestTitle => Find("QuestTitle").GetComponent<TextMeshProUGUI>().text;
    private static Quest ActiveQuest => Object.FindObjectOfType<QuestManager>().GetActiveQuest();

    // Q1: the first quest starts; the spoon put on the shelf does not count; the cup does: the
    // quest completes, its rewards come (reputation, the balcony door) and the next quest starts.
    [Fact]
    public void PuttingTheCupOnTheShelfCompletesTheFirstQuest()
    {
        InputPlayer.Play("wait 0.1");
        Assert.Equal("Stock the shelf", QuestTitle);

        InputPlayer.Run("walk QuestShelf", "look Jar", "press Interaction", "wait 0.3", "look QuestShelf", "press Interaction", "wait 1.2");
        Assert.True(Find("QuestShelf").GetComponent<DropItemTarget>().IsItemAttached);
        Assert.Equal("(0/1)", ActiveQuest.Tasks[0].GetCounter());

        InputPlayer.Run("look Cup", "press Interaction", "wait 0.3", "look QuestShelf", "press Interaction", "wait 1.2");
        Assert.Equal("Open the steam valve", QuestTitle);
        Assert.Contains("[Reputation] 100", Output.Lines);
        Assert.True(Find("OpenDoor").activeSelf);
    }

    // Q2: a reputation level-up unlocks the balcony. The planks taken by hand with the module
    // below their level 2 stay (IncorrectReputationLevel); at level 2 they go.
    [Fact]
    public void PlanksUnlockByHandOnlyFromTheirReputationLevel()
    {
        InputPlayer.Play("walk QuestShelf", "look Cup", "press Interaction", "wait 0.3", "look QuestShelf", "press Interaction", "wait 1.5");
        Assert.True(Find("BalconyLight").activeSelf);
        InputPlayer.Run("look PlanksModule", "press Interaction", "wait 0.3", "look BalconyPlanks", "press Interaction", "wait 0.3");
        Assert.True(Find("Boards").activeSelf);
        Assert.Equal("PlanksModule", Object.FindObjectOfType<CharacterHand>().ItemInHand.name);

        InputPlayer.Run("click Reputation/1000");
        InputPlayer.Run("look BalconyPlanks", "press Interaction", "wait 0.3");
        Assert.False(Find("Boards").activeSelf);
    }

    // Q1: the valve quest reads the valve it names: taken shut it stays open, taken again once
    // turned past 10% it completes, rewards and the planks quest starts.
    [Fact]
    public void ValveQuestCompletesOnceTheValveIsOpen()
    {
        InputPlayer.Play("walk QuestShelf", "look Cup", "press Interaction", "wait 0.3", "look QuestShelf", "press Interaction", "wait 1.5",
            "walk Steam Heater", "look Steam Valve", "axis Look Horizontal 3", "look Steam Valve", "hold Interaction 3", "axis Look Horizontal 0", "wait 0.2");
        Assert.Equal("Open the steam valve", QuestTitle);
        InputPlayer.Run("look Steam Valve", "hold Interaction 0.1", "wait 0.2");
        Assert.Equal("Remove the planks", QuestTitle);
        Assert.Contains("[Log] [Notification] Reputation +10", Output.Lines);
    }

    // Q3: the marker stands on the open task's target: the shelf, then the valve.
    [Fact]
    public void MarkerPointsAtTheOpenTasksTarget()
    {
        InputPlayer.Play("wait 0.1");
        Assert.Equal(Find("QuestShelf").transform.position, Find("QuestMarker").transform.position);
        InputPlayer.Run("walk QuestShelf", "look Cup", "press Interaction", "wait 0.3", "look QuestShelf", "press Interaction", "wait 1.5");
        Assert.Equal(Find("Steam Valve").transform.position, Find("QuestMarker").transform.position);
    }
}
