using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class FuelAndPouringTests
{
    private static GameObject Find(string name) => EngineLoop.AllGameObjects().First(item => item.name == name);
    private static CharacterHand Hand => Object.FindObjectOfType<CharacterHand>();
    private static int Amount(string name) => Find(name).GetComponent<IngredientContainer>().Amount.Value;
    private static Furnace Furnace => Find("Furnace").GetComponent<Furnace>();

    private static string[] Take(string item) => new[] { $"walk {item}", $"look {item}", "press Interaction", "wait 0.3" };
    private static string[] Use(string target, float seconds) => new[] { $"walk {target}", $"look {target}", "press Interaction", $"wait {seconds}" };

    /// <summary>Holds Interaction on the object while tipping the held container (look input up draws, down pours).</summary>
    private static string[] Tip(string target, float lookInput, float seconds = 0.6f) =>
        new[] { $"walk {target}", $"look {target}", $"axis Look Vertical {lookInput}", $"look {target}", $"hold Interaction {seconds}", "axis Look Vertical 0", "wait 0.2" };

    private static string[] Lines(params string[][] parts) => parts.SelectMany(part => part).ToArray();

    /// <summary>A fresh factory whose furnace has the air flow and ash pit upgrade installed.</summary>
    private static void PlayWithAshPit(params string[] lines)
    {
        InputPlayer.Play();
        Find("AirFlowAndAshPitUpgrade").GetComponent<Unlockable>().Unlock();
        InputPlayer.Run(lines);
    }

    // M7: coal goes into the open furnace, which lights: each burn tick publishes power, shows the
    // fuel on its gauge and, with the upgrade installed, drops the coal's waste into the ash pit.
    [Fact]
    public void CoalBurnsInTheFurnaceGivingPowerAndAsh()
    {
        PlayWithAshPit(Lines(Take("Coal"), Use("Furnace", 3.2f)));

        Assert.True(Hand.IsHandEmpty);
        Assert.DoesNotContain(EngineLoop.AllGameObjects(), item => item.name == "Coal");
        Assert.Contains("[Log] [Notification] Ingredients/Type/Coal added to the furnace", Output.Lines);
        Assert.Contains("[Log] [Notification] The furnace has started", Output.Lines);
        Assert.Equal("4.0", Find("FurnaceBarometer").GetComponent<TMPro.TextMeshPro>().text);
        Assert.True(Object.FindObjectOfType<PowerManager>().CurrentPowerAmount > 0f);
        InputPlayer.Run("look AshPit");
        Assert.Equal(new[] { "Fill level: 30 %" }, Output.InfoRows());
    }

    // M7 mistakes: a coal that would overfill the furnace is refused and stays in hand; once the
    // player has closed the furnace door (empty hand), the coal does not go in at all.
    [Fact]
    public void FurnaceRefusesFuelWhenFullOrClosed()
    {
        InputPlayer.Play(Lines(Take("Coal"), Use("Furnace", 0.2f), Take("Coal 2"), Use("Furnace", 0.2f), Take("Coal 3"), Use("Furnace", 0.2f)));
        Assert.Equal("Coal 3", Hand.ItemInHand.name);
        Assert.Contains("[Log] [Log] [Notification] Not enough space in the furnace", Output.Lines);
        Assert.Equal(24, Furnace.Amount.Value);

        InputPlayer.Play(Lines(Use("Furnace", 1.2f), Take("Coal"), Use("Furnace", 0.2f)));
        Assert.False(Find("Furnace").GetComponent<DoorInfo>().AreDoorOpened());
        Assert.Equal("Coal", Hand.ItemInHand.name);
        Assert.Equal(0, Furnace.Amount.Value);
    }

    // Rule: a full ash pit chokes the fire: the furnace stops and the power it gave drops to 0.
    [Fact]
    public void FullAshPitStopsTheFurnace()
    {
        PlayWithAshPit(Lines(Take("Coal"), Use("Furnace", 12f)));
        Assert.Contains("[Log] [Notification] The ash pit is full", Output.Lines);
        Assert.Contains("[Log] [Log] The furnace is stop working", Output.Lines);
        Assert.False(Furnace.IsWorking.Value);
        Assert.Equal(0f, Object.FindObjectOfType<PowerManager>().CurrentPowerAmount);
    }

    // M8: emptying the ash pit puts the ash in the player's hand and leaves the pit at 0%; below
    // 1% there is nothing to empty and the hand stays empty.
    [Fact]
    public void EmptyingTheAshPitHandsOverTheAshButNotWhenEmpty()
    {
        PlayWithAshPit(Use("AshPit", 0.3f));
        Assert.True(Hand.IsHandEmpty);

        PlayWithAshPit(Lines(Take("Coal"), Use("Furnace", 3.2f), Use("AshPit", 0.3f)));
        Assert.Equal("Ash(Clone)", Hand.ItemInHand.name);
        Assert.Equal("[Info] Fill level: 0 %", Output.Lines.Last(line => line.StartsWith("[Info] Fill level")));
    }

    // M9: holding Interaction and tipping the jug pours its cocoa into the bowl, one gram a tick;
    // a bowl holding sugar refuses the cocoa.
    [Fact]
    public void JugPoursCocoaIntoABowlButNotOntoSugar()
    {
        InputPlayer.Play(Lines(Take("Jug"), Tip("PouringBowl", 0.5f)));
        int poured = Amount("PouringBowl");
        Assert.InRange(poured, 5, 20);
        Assert.Equal(200 - poured, Amount("Jug"));
        Assert.Contains($"[Info] Ingredients/Type/Cocoa: {poured}g", Output.Lines);

        InputPlayer.Run(Tip("SugarBowl", 0.5f));
        Assert.Equal(200 - poured, Amount("Jug"));
        InputPlayer.Run("look PouringBowl", "look SugarBowl");
        Assert.Contains("Weight: 50g", Output.InfoRows());
        Assert.DoesNotContain("Ingredient type: Ingredients/Type/Cocoa", Output.InfoRows());
    }

    // M10: the syringe draws caramel from its bowl (look input up) and dispenses it into another
    // bowl (look input down); from a bowl of several ingredients it draws nothing.
    [Fact]
    public void SyringeDrawsAndDispensesOneFillingOnly()
    {
        InputPlayer.Play(Lines(Take("Syringe"), Tip("CaramelBowl", 0.3f)));
        Assert.Equal(10, Amount("Syringe"));
        Assert.Equal(40, Amount("CaramelBowl"));

        InputPlayer.Run(Tip("PouringBowl", -0.3f));
        Assert.Equal(0, Amount("Syringe"));
        Assert.Equal(10, Amount("PouringBowl"));
        InputPlayer.Run("look SugarBowl", "look PouringBowl");
        Assert.Contains("Ingredient type: Ingredients/Type/Caramel", Output.InfoRows());

        InputPlayer.Run(Tip("MixedBowl", 0.3f));
        Assert.Equal(0, Amount("Syringe"));
        Assert.Equal(50, Amount("MixedBowl"));
    }

    // M11: the dispenser's tap drains its sugar into a mug set under it; with an empty hand the
    // player asks to refill the emptied dispenser, and on Yes it is filled to the top and charged.
    [Fact]
    public void EmptiedDispenserIsRefilledAndCharged()
    {
        InputPlayer.Play(Lines(Take("Mug"), Use("DispenserSpot", 1.2f), Tip("DispenserTap", 0.5f, 2.5f), Use("Dispenser", 0.2f)));
        Assert.Equal(40, Amount("Mug"));
        Assert.Contains("[Log] [Modal Window] Refill the dispenser?", Output.Lines);

        Find("Yes").GetComponent<Button>().onClick.Invoke();
        InputPlayer.Run("look Mug", "look Dispenser");
        Assert.Contains("[Funds] 990 $", Output.Lines);
        Assert.Contains("Ingredient type: Ingredients/Type/Sugar", Output.InfoRows());
        Assert.Contains("Weight: 100g", Output.InfoRows());
    }

    // M11 mistake: a full dispenser refuses an empty hand: no question is asked, nothing charged.
    [Fact]
    public void FullDispenserRefusesAnEmptyHand()
    {
        InputPlayer.Play(Use("Dispenser", 0.2f));
        Find("Yes").GetComponent<Button>().onClick.Invoke();
        Output.Lines.Clear();
        InputPlayer.Run("wait 0.1", "press Interaction", "wait 0.2");
        Assert.DoesNotContain("[Log] [Modal Window] Refill the dispenser?", Output.Lines);
        Assert.DoesNotContain(Output.Lines, line => line.StartsWith("[Funds]"));
        Assert.Contains("[Warning] [Ingredient Container] Dispenser can't be interacted with because: IsFull", Output.Lines);
    }
}
