using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class ProcessingTests
{
    private static T Find<T>() where T : Object => Object.FindObjectOfType<T>();

    /// <summary>Takes hold of a tool and moves it with both look axes one way for that long.</summary>
    private static string[] Work(string tool, int direction, float seconds) => new[]
    {
        $"look {tool}", $"axis Look Horizontal {direction}", $"axis Look Vertical {direction}", $"hold Interaction {seconds}",
        "axis Look Horizontal 0", "axis Look Vertical 0",
    };

    private static void Play(params string[][] steps) => InputPlayer.Play(steps.SelectMany(step => step).ToArray());

    private const string UnlockAll = "click Unlocks/Unlock All WITHOUT Notifications";

    /// <summary>Picks the item up and throws it into the garbage can.</summary>
    private static string[] ThrowAway(string item) =>
        new[] { $"walk {item}", $"look {item}", "press Interaction", "wait 0.5", "walk GarbageCan", "look GarbageCan", "press Interaction", "wait 0.5" };

    // M1: each full stroke of the pestle grinds the cocoa one step finer and says so; at Fine the
    // cocoa mass recipe turns the beans into cocoa mass.
    [Fact]
    public void GrindingInTheMortarRaisesConsistencyUntilCocoaMass()
    {
        Play(new[] { "walk Mortar" }, Work("Pestle", 1, 2.6f));
        Mortar mortar = Find<Mortar>();
        Assert.Equal(Consistency.Coarse, mortar.IngredientsParameters.Single().Consistency);
        Assert.Contains(Output.Lines, line => line.StartsWith("[Log] [Notification] Current consistency:\nIngredients/Type/Cocoa: ingredients/consistency/coarse"));

        InputPlayer.Run(Work("Pestle", -1, 5f).Concat(Work("Pestle", 1, 7f)).Append("look Mortar").ToArray());
        Assert.Equal(IngredientType.CocoaMass, mortar.IngredientsParameters.Single().Type);
        Assert.Contains("Ingredients/Type/CocoaMass: 300g (20.0°C)", Output.InfoRows());
    }

    // M1 mistake: working the empty spare mortar warns once of the empty vessel.
    [Fact]
    public void EmptyMortarWarns()
    {
        Play(new[] { "walk Spare Mortar" }, Work("Spare Pestle", 1, 1f));
        Assert.Single(Output.Lines, "[Log] [Notification] The vessel is empty");
        Assert.Empty(Object.FindObjectsOfType<Mortar>().Single(mortar => mortar.name == "Spare Mortar").IngredientsParameters);
    }

    // At start the bowl's mix of cocoa mass and sugar, which stirs into chocolate, shows its
    // matching recipe (the preview is made without a save being loaded).
    [Fact]
    public void BowlShowsItsMatchingRecipeAtStart()
    {
        Play(new[] { "walk Bowl", "look Bowl" });
        Assert.Contains("Matching recipe found: Yes", Output.InfoRows());
    }

    // M2: a full turn of the spatula mixes the bowl's cocoa mass and sugar by the bitter
    // chocolate recipe. Mistake: stirring an empty bowl warns of the empty vessel.
    [Fact]
    public void StirringTheBowlMakesChocolateAndAnEmptyBowlWarns()
    {
        Play(new[] { "walk Bowl" }, Work("Spatula", 1, 3f), new[] { "look Bowl" });
        Assert.Equal(IngredientType.Chocolate, Find<Bowl>().IngredientsParameters.Single().Type);
        Assert.Contains("Parameters/Chocolate Type/Bitter: 400g", Output.InfoRows());

        Play(new[] { "walk Spare Bowl" }, Work("Spare Spatula", 1, 3f), new[] { "look Spare Bowl" });
        Assert.Single(Output.Lines, "[Log] [Notification] The vessel is empty");
        Assert.Equal(new[] { "Empty", "Capacity: 1000g" }, Output.InfoRows());
    }

    private static readonly string[] PotOnHeater = { "walk Pot", "look Pot", "press Interaction", "wait 0.5", "look Heater Plate", "press Interaction", "wait 1.2" };

    // M3: the pot set on the heater warms while the steam valve is open; turned down low, the
    // temperature holds and the milk and sugar cook into caramel. Left wide open, it overheats
    // and burns.
    [Fact]
    public void CookingInThePotMakesCaramelOrBurns()
    {
        Play(PotOnHeater, Work("Heater Valve", 1, 2f), new[] { "wait 4" }, Work("Heater Valve", -1, 1.6f), new[] { "wait 45", "look Pot" });
        Assert.Contains(Output.Lines, line => line.Contains("Pot (Pot) attached to Heater Plate"));
        Assert.Equal(IngredientType.Caramel, Find<Pot>().IngredientsParameters.Single().Type);
        Assert.Contains(Output.InfoRows(), row => row.StartsWith("Ingredients/Type/Caramel: 300g"));

        Play(PotOnHeater, Work("Heater Valve", 1, 2f), new[] { "wait 20" });
        Assert.All(Find<Pot>().IngredientsParameters, ingredient => Assert.Equal(IngredientType.BurntIngredient, ingredient.Type));
        Assert.Contains("[Log] [Pot] Ingredients burned in Pot.", Output.Lines);
    }

    // M3 mistake: a valve opened less than the heater's minimum does not start it.
    [Fact]
    public void ValveBelowItsMinimumLeavesTheHeaterOff()
    {
        Play(PotOnHeater, new[] { "look Heater Valve", "axis Look Horizontal 0.03", "hold Interaction 1", "axis Look Horizontal 0", "wait 5" });
        Assert.InRange(Find<Heater>().MainController.Value.Value, 0.001f, 0.02f);
        Assert.False(Find<Heater>().IsWorking.Value);
        Assert.Equal(20f, Find<Pot>().IngredientsParameters[0].Temperature.Value);
    }

    /// <summary>The pot on the heater, every upgrade installed from the debug panel, the thermostat set.</summary>
    private static void PotOnHeaterWithThermostat(float selectorAxis)
    {
        Play(PotOnHeater, new[] { UnlockAll });
        if (selectorAxis > 0f)
            InputPlayer.Run(Work("Thermostat Selector", 1, 0.5f).Select(line => line.Replace(" 1", $" {selectorAxis}")).ToArray());
    }

    // M4: with the target near 30 °C the thermostat turns the open heater off above it and on
    // again once the pot has cooled below it.
    [Fact]
    public void ThermostatKeepsTheHeaterAroundItsTarget()
    {
        PotOnHeaterWithThermostat(1f);
        InputPlayer.Run(Work("Heater Valve", 1, 2f).Append("wait 40").ToArray());
        List<string> switches = Output.Lines.Where(line => line.StartsWith("[Log] [Machine] The machine turn")).ToList();
        Assert.Equal(new[] { "on", "off", "on", "off" }, switches.Take(4).Select(line => line.Contains("turn on") ? "on" : "off"));
        Assert.Contains("[Log] [Thermostat] Trying to turn OFF heater. Temperature: 32, Start: 27.277779, Stop: 31.777779", Output.Lines);
        Assert.Contains("[Log] [Thermostat] Trying to turn ON heater. Temperature: 27, Start: 27.277779, Stop: 31.777779", Output.Lines);
    }

    // M4 mistake: a selector left at the bottom counts as off, so the open heater runs on past
    // any target.
    [Fact]
    public void ThermostatAtTheBottomLeavesTheHeaterRunning()
    {
        PotOnHeaterWithThermostat(0f);
        InputPlayer.Run(Work("Heater Valve", 1, 2f).Append("wait 6").ToArray());
        Assert.True(Find<Heater>().IsWorking.Value);
        Assert.True(Find<Pot>().IngredientsParameters[0].Temperature.Value > 40f);
        Assert.DoesNotContain(Output.Lines, line => line.StartsWith("[Log] [Thermostat]"));
    }

    // The thermostat answers a new target at once: with the pot cooled to room temperature below
    // a low target, raising the target turns the heater on again with no change of temperature.
    [Fact]
    public void RaisingTheThermostatTargetRestartsTheHeater()
    {
        PotOnHeaterWithThermostat(0.25f);
        InputPlayer.Run(Work("Heater Valve", 1, 2f).Append("wait 40").ToArray());
        Heater heater = Find<Heater>();
        Assert.False(heater.IsWorking.Value);
        InputPlayer.Run(Work("Thermostat Selector", 1, 0.5f));
        Assert.True(heater.IsWorking.Value);
    }

    // M5: the lever starts the melanger; when its batch time is over it asks to be stopped, and
    // pulling the lever back turns cocoa mass, sugar and milk into milk chocolate.
    [Fact]
    public void MelangerBatchMakesMilkChocolate()
    {
        Play(new[] { "walk Melanger" }, Work("Melanger Lever", 1, 1.5f), new[] { "wait 10" });
        Assert.Contains("[Log] [Notification] Melanger has finished its work and should be turned off", Output.Lines);
        InputPlayer.Run(Work("Melanger Lever", -1, 1.5f).Append("look Melanger Bowl").ToArray());
        Assert.Equal(Consistency.VeryFine, Find<MelangerBowl>().IngredientsParameters.Single().Consistency);
        Assert.Contains(Output.InfoRows(), row => row.StartsWith("Parameters/Chocolate Type/Milk: 600g"));
    }

    // M5 mistakes: with the bowl tilted, or with no bowl of ingredients in it (thrown away), the
    // melanger refuses to start.
    [Fact]
    public void MelangerRefusesATiltedOrEmptyBowl()
    {
        Play(new[] { "walk Melanger" }, Work("Melanger Bowl Lever", 1, 0.5f), Work("Melanger Lever", 1, 1.5f));
        Assert.Contains("[Log] [Notification] The melanger bowl is not upright", Output.Lines);
        Assert.False(Find<Melanger>().IsWorking.Value);

        Play(ThrowAway("Melanger Bowl"), new[] { "walk Melanger" }, Work("Melanger Lever", 1, 1.5f));
        Assert.Contains("[Log] [Notification] The vessel is empty", Output.Lines);
        Assert.False(Find<Melanger>().IsWorking.Value);
    }

    private static string[] TemperingRun(float workSeconds) => new[] { "walk Tempering Machine" }
        .Concat(Work("Tempering Machine Lever", 1, 1.5f)).Append($"wait {workSeconds}")
        .Concat(Work("Tempering Machine Lever", -1, 1.5f)).Append("look Tempering Bowl").ToArray();

    // M6: a batch at the optimal power level tempers the bitter chocolate at the machine's 31 °C,
    // which its barometer shows. With the upgrades installed and the power lever pushed to
    // critical, the batch left running a few seconds past its end fails: each second past it
    // rolls against the critical chance.
    [Fact]
    public void TemperingMachineTempersOrFailsAtCriticalPower()
    {
        InputPlayer.Play(TemperingRun(10f));
        Assert.Contains("[Log] [Notification] Tempering Machine has finished its work and should be turned off", Output.Lines);
        Assert.Contains(Output.InfoRows(), row => row.StartsWith("Parameters/Chocolate Type/Bitter (Parameters/IsTempered): 400g"));
        Assert.Equal("31", GameObject.Find("Tempering Machine Barometer Text").GetComponent<TMPro.TMP_Text>().text);

        Play(new[] { UnlockAll, "walk Tempering Machine" }, Work("Tempering Machine Power Lever", 1, 1.5f), TemperingRun(6f));
        Assert.Equal(PowerLevelStatus.Critical, Find<TemperingMachine>().CurrentPowerLevelStatus);
        Assert.Contains("[Log] [Notification] Tempering process failed", Output.Lines);
        Assert.Contains(Output.InfoRows(), row => row.StartsWith("Parameters/Chocolate Type/Bitter: 400g"));
    }

    // M6 mistakes: the jug's cocoa is refused by the tempering bowl, which stays as it was; with
    // no bowl of chocolate in it (thrown away) the machine does not start.
    [Fact]
    public void TemperingRefusesNonChocolateAndAnEmptyBowl()
    {
        Play(new[] { "walk Jug", "look Jug", "press Interaction", "wait 0.3", "walk Tempering Bowl", "look Tempering Bowl",
            "axis Look Vertical 0.5", "hold Interaction 1", "axis Look Vertical 0" });
        Assert.Contains("[Warning] [Ingredient Container] Tempering Bowl can't be interacted with because: IncorrectIngredients", Output.Lines);
        Assert.Equal(400, Find<TemperingBowl>().Amount.Value);

        Play(ThrowAway("Tempering Bowl"), TemperingRun(1f));
        Assert.Contains("[Log] [Notification] The vessel is empty", Output.Lines);
        Assert.False(Find<TemperingMachine>().IsWorking.Value);
    }
}
