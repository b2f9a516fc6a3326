using System.Linq;
using UnityEngine;
using Xunit;

public class PlayerTests
{
    private static CharacterHand Hand => Object.FindObjectOfType<CharacterHand>();
    private static GameObject Find(string name) => EngineLoop.AllGameObjects().First(item => item.name == name);

    // P1: look at an item and press Interaction: it flies into the hand; Drop Item lets it go.
    // Another item picked up and looked at the table: Interaction sets it on the table's spot,
    // where it is attached.
    [Fact]
    public void PickUpAnItemAndSetItOnTheTable()
    {
        InputPlayer.Play("look Spoon", "press Interaction", "wait 0.3", "look Cup", "press Drop Item", "wait 0.3");
        Assert.True(Hand.IsHandEmpty);
        Assert.Null(Find("Spoon").transform.parent);

        InputPlayer.Run("look Cup", "press Interaction", "wait 0.3");
        Assert.Equal("Cup", Hand.ItemInHand.name);

        InputPlayer.Run("look Table", "press Interaction", "wait 1.2");
        Assert.True(Hand.IsHandEmpty);
        Assert.True(Vector3.Distance(new Vector3(0f, 0.95f, 2f), Find("Cup").transform.position) < 0.01f);
        Assert.True(Find("Table").GetComponent<DropItemTarget>().IsItemAttached);
        Assert.Contains(Output.Lines, line => line.Contains("Cup (IngredientContainer) attached to Table"));
    }

    // P1 mistakes: an item the table does not allow stays in hand; with every slot of the bar
    // taken the pickup is refused.
    [Fact]
    public void TableRefusesOtherItemsAndAFullBarRefusesThePickup()
    {
        InputPlayer.Play("look Spoon", "press Interaction", "wait 0.3", "look Table", "press Interaction", "wait 1.2");
        Assert.Equal("Spoon", Hand.ItemInHand.name);

        FactoryScene.Build(FactoryScene.QuickBarSlots(1));
        InputPlayer.Run("look Spoon", "press Interaction", "wait 0.3", "look Cup", "press Interaction", "wait 0.3");
        Assert.Equal("Spoon", Hand.ItemInHand.name);
        Assert.True(Vector3.Distance(new Vector3(0.5f, 0.95f, 2f), Find("Cup").transform.position) < 0.01f);
    }

    // P2: looking at an item prints the rows its GetInfo builds; looking away takes them down.
    [Fact]
    public void LookingAtAnItemShowsItsInfoRows()
    {
        InputPlayer.Play("look Cup");
        Assert.Equal(new[] { "[Info] Empty", "[Info] Capacity: 500g" }, Output.Lines.Where(line => line.StartsWith("[Info]")));
        InputPlayer.Run("look Spoon");
        Assert.Empty(Output.InfoRows());
    }

    // P3 and G4: rubbish thrown in the garbage can leaves the hand and is destroyed; the lid's
    // opening and closing sounds play on its audio source. During the tutorial the can offers
    // nothing and the rubbish stays in hand.
    [Fact]
    public void RubbishGoesIntoTheGarbageCanButNotDuringTheTutorial()
    {
        InputPlayer.Play("look Rubbish", "press Interaction", "wait 0.3", "look GarbageCan", "press Interaction", "wait 0.5");
        Assert.True(Hand.IsHandEmpty);
        Assert.DoesNotContain(EngineLoop.AllGameObjects(), item => item.name == "Rubbish");
        Assert.Equal(new[] { "GarbageCanOpen", "GarbageCanClose" }, Find("Lid").GetComponent<AudioSource>().PlayedClips.Select(clip => clip.name));

        FactoryScene.Build(FactoryScene.TutorialScene);
        InputPlayer.Run("look Rubbish", "press Interaction", "wait 0.3", "look GarbageCan", "press Interaction", "wait 0.5");
        Assert.Equal("Rubbish", Hand.ItemInHand.name);
    }
}
