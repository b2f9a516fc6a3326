using System.Linq;
using UnityEngine;
using Xunit;

public class FuelAndPouringTests
{
    private static GameObject Find(string name) => EngineLoop.AllGameObjects().First(item => item.name == name);
    private static CharacterHand Hand => Object.FindObjectOfType<CharacterHand>();
    private static int Amount(string name) => Find(name).GetComponent<IngredientContainer>().Amount.Value;
    private static Furnace Furnace => Find("Furnace").GetComponent<Furnace>();

    private static string[] Take(string item) => Making.Use(item, 0.3f);
    private static string[] Use(string target, float seconds) => Making.Use(target, seconds);

    /// <summary>Holds Interaction on the object while tipping the held container (look input up draws, down pours).</summary>
    private static string[] Tip(string target, float lookInput, float seconds = 0.6f) => Making.Tip(target, lookInput, seconds);

    private static string[] Lines(params string[][] parts) => parts.SelectMany(part => part).ToArray();

    /// <summary>A fresh factory whose furnace has the air flow and ash pit upgrade installed (from the debug panel).</summary>
    private static void PlayWithAshPit(params string[] lines) =>
        InputPlayer.Play(lines.Prepend("click Unlocks/Unlock All WITHOUT Notifications").ToArray());

    // M7 and G4: coal goes into the open furnace with its sound, and the furnace lights with its
    // fire's loop playing: each burn tick publishes power, shows the fuel on its gauge and, with
    // the upgrade installed, drops the coal's waste into the ash pit.
    [Fact]
    public void CoalBurnsInTheFurnaceGivingPowerAndAsh()
    {
        PlayWithAshPit(Lines(Take("Coal"), Use("Furnace", 3.2f)));

        Assert.True(Hand.IsHandEmpty);
        Assert.DoesNotContain(EngineLoop.AllGameObjects(), item => item.name == "Coal");
        Assert.Contains("[Log] [Notification] Ingredients/Type/Coal added to the furnace", Output.Lines);
        Assert.Contains("[Log] [Notification] The furnace has started", Output.Lines);
        Assert.Equal(new[] { "FurnaceAddingFuelNoFire" }, Find("Furnace").GetComponent<AudioSource>().PlayedClips.Select(clip => clip.name));
        Assert.Equal(new[] { "FurnaceWorking" }, Find("FurnaceFire").GetComponent<AudioSource>().PlayedClips.Select(clip => clip.name));
        Assert.True(Find("FurnaceFire").GetComponent<AudioSource>().isPlaying);
        Assert.Equal("3.6", Find("FurnaceBarometer").GetComponent<TMPro.TextMeshPro>().text);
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

    // The only coal, burnt out, leaves the furnace empty and out of fuel (the coal's amount
    // follows its calories left, not only their exact multiples).
    [Fact]
    public void BurntOutCoalLeavesTheFurnaceEmpty()
    {
        InputPlayer.Play(Lines(Take("Coal"), Use("Furnace", 40f)));
        Assert.Equal(0, Furnace.Amount.Value);
        Assert.Contains("[Log] [Notification] The furnace is out of fuel", Output.Lines);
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

    // M9 and G4: holding Interaction and tipping the jug pours its cocoa into the bowl, one gram a
    // tick, with the pouring sound and no missing particle controller; the lever springs back, so
    // a second pour adds more. A bowl holding sugar refuses the cocoa.
    [Fact]
    public void JugPoursCocoaIntoABowlTwiceButNotOntoSugar()
    {
        InputPlayer.Play(Lines(Take("Jug"), Tip("PouringBowl", 0.5f), new[] { "wait 2" }));
        int first = Amount("PouringBowl");
        InputPlayer.Run(Tip("PouringBowl", 0.5f));
        int poured = Amount("PouringBowl");
        Assert.InRange(first, 5, 20);
        Assert.InRange(poured - first, 5, 20);
        Assert.Equal(200 - poured, Amount("Jug"));
        Assert.Contains($"[Info] Ingredients/Type/Cocoa: {poured}g", Output.Lines);
        Assert.Equal(new[] { "PouringSolid", "PouringSolid" }, Find("Jug").GetComponent<AudioSource>().PlayedClips.Select(clip => clip.name));
        Assert.DoesNotContain(Output.Lines, line => line.Contains("Particle Player is null"));

        Output.Lines.Clear();
        InputPlayer.Run(Lines(new[] { "wait 2" }, Tip("SugarBowl", 0.5f), new[] { "look PouringBowl", "look SugarBowl" }));
        Assert.Contains("[Log] [Pouring Controller] Jug start pouring", Output.Lines);
        Assert.Equal(200 - poured, Amount("Jug"));
        Assert.Contains("Weight: 50g", Output.InfoRows());
        Assert.Contains("Quality: Ingredients/Quality/Basic", Output.InfoRows());
    }

    // A pour started within the 1.5 s cooldown after the last one starts once the cooldown is
    // over.
    [Fact]
    public void PourInTheCooldownStartsWhenItEnds()
    {
        InputPlayer.Play(Lines(Take("Jug"), Tip("PouringBowl", 0.5f)));
        int first = Amount("PouringBowl");
        InputPlayer.Run(Tip("PouringBowl", 0.5f, 2.5f));
        Assert.True(Amount("PouringBowl") > first);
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

    // M11: the dispenser's tap, opened twice, drains its sugar into a mug set under it; with an
    // empty hand the player asks to refill the emptied dispenser, and on Yes it is filled to the
    // top and charged. Its nameplate names the sugar.
    [Fact]
    public void EmptiedDispenserIsRefilledAndCharged()
    {
        InputPlayer.Play(Lines(Take("Mug"), Use("DispenserSpot", 1.2f), Tip("DispenserTap", 0.5f, 1f)));
        int first = Amount("Mug");
        InputPlayer.Run(Lines(Tip("DispenserTap", 0.5f, 2.5f), Use("Dispenser", 0.2f)));
        Assert.InRange(first, 1, 39);
        Assert.Equal(40, Amount("Mug"));
        Assert.Contains("[Log] [Modal Window] Refill the dispenser?", Output.Lines);

        InputPlayer.Run("click Yes", "look Mug", "look Dispenser");
        Assert.Equal(990, Object.FindObjectOfType<FundsManager>().AvailableFunds);
        Assert.Contains("Ingredient type: Ingredients/Type/Sugar", Output.InfoRows());
        Assert.Contains("Weight: 100g", Output.InfoRows());
        Assert.Equal("Ingredients/Type/Sugar", Find("DispenserNamePlateText").GetComponent<TMPro.TMP_Text>().text);
    }

    // M11 mistake: once refilled, the full dispenser refuses an empty hand: no question is asked,
    // nothing more is charged.
    [Fact]
    public void FullDispenserRefusesAnEmptyHand()
    {
        InputPlayer.Play(Lines(Use("Dispenser", 0.2f), new[] { "click Yes" }));
        Output.Lines.Clear();
        InputPlayer.Run("wait 0.1", "press Interaction", "wait 0.2");
        Assert.DoesNotContain("[Log] [Modal Window] Refill the dispenser?", Output.Lines);
        Assert.Equal(990, Object.FindObjectOfType<FundsManager>().AvailableFunds);
        Assert.Contains("[Warning] [Ingredient Container] Dispenser can't be interacted with because: IsFull", Output.Lines);
    }
}
