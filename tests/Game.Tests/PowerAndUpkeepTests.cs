using System.Linq;
using UnityEngine;
using Xunit;

public class PowerAndUpkeepTests
{
    private static GameObject Find(string name) => EngineLoop.AllGameObjects().First(item => item.name == name);
    private static Heater Heater => Find("Steam Heater").GetComponent<Heater>();
    private static string Gauge(string name) => Find(name).GetComponentInChildren<TMPro.TextMeshPro>().text;

    private static readonly string[] FuelTheFurnace =
        { "walk Coal", "look Coal", "press Interaction", "wait 0.3", "walk Furnace", "look Furnace", "press Interaction", "wait 1" };

    /// <summary>Turns a control by hand: holds Interaction on it while the look axis moves.</summary>
    private static string[] Turn(string control, float axis, float seconds) =>
        new[] { "walk Steam Heater", $"look {control}", $"axis Look Horizontal {axis}", $"look {control}",
            $"hold Interaction {seconds}", "axis Look Horizontal 0", "wait 0.2" };

    // M12: the burning furnace fills the grid; opening the steam valve starts the heater, the
    // distributor's gauges show the grid's power and the heater's share, and steam puffs out.
    [Fact]
    public void FurnacePowerReachesTheHeaterThroughTheValve()
    {
        InputPlayer.Play(FuelTheFurnace);
        InputPlayer.Run(Turn("Steam Valve", 3f, 1f));

        Assert.True(Heater.IsWorking.Value);
        Assert.Contains("[Log] [Notification] Steam Heater works at optimal power", Output.Lines);
        float power = Object.FindObjectOfType<PowerManager>().CurrentPowerAmount;
        Assert.True(power > 0f);
        Assert.Equal(power.ToString("F2"), Gauge("Main Barometer"));
        Assert.InRange(float.Parse(Gauge("Valve Barometer")), 0.16f, 0.49f);
        InputPlayer.Run("wait 4");
        Assert.Contains(Find("Steam").GetComponentsInChildren<UnityEngine.VFX.VisualEffect>(), puff => puff.PlayCount > 0);
    }

    // M12 mistake: with nothing burning the grid is empty, so the opened valve starts nothing.
    [Fact]
    public void EmptyGridRefusesToStartTheHeater()
    {
        InputPlayer.Play(Turn("Steam Valve", 3f, 1f));

        Assert.True(Find("Steam Valve").GetComponent<ValveController>().Value.Value > 0.02f);
        Assert.False(Heater.IsWorking.Value);
        Assert.Contains("[Log] [Notification] Steam Heater has no power", Output.Lines);
    }

    // F7: holding Interaction on the lever while moving the look axis turns it; its info follows.
    [Fact]
    public void TurningTheLeverByHandChangesItsValueAndInfo()
    {
        InputPlayer.Play(Turn("Heater Lever", 3f, 2f));

        float value = Find("Heater Lever").GetComponent<LeverController>().Value.Value;
        Assert.InRange(value, 0.3f, 0.6f);
        Assert.Equal($"Opened to {value * 100:0}%", Output.InfoRows().Single());
    }

    // F7 mistake: the lever is locked while the heater works.
    [Fact]
    public void LeverIsLockedWhileTheHeaterWorks()
    {
        InputPlayer.Play(FuelTheFurnace);
        InputPlayer.Run(Turn("Steam Valve", 3f, 1f));
        InputPlayer.Run(Turn("Heater Lever", 3f, 1f));

        Assert.Equal(0f, Find("Heater Lever").GetComponent<LeverController>().Value.Value);
        Assert.DoesNotContain("[Log] [MachineElementController] Start use Heater Lever", Output.Lines);
    }

    // F8: the heater starts with tight screws; four seconds of work wear them through; closed
    // and opened again it asks for repair and stays off. The wrench tightens one screw, then the
    // next (a tight screw has no wear left): the heater is operational.
    [Fact]
    public void WornHeaterRefusesToStartUntilItsScrewsAreTightened()
    {
        InputPlayer.Play(FuelTheFurnace);
        InputPlayer.Run("walk Steam Heater", "look Steam Heater");
        Assert.Equal("Technical status: General/Operational (100%)", Output.InfoRows().First());
        InputPlayer.Run(Turn("Steam Valve", 3f, 1f));
        InputPlayer.Run("wait 4.5");
        InputPlayer.Run(Turn("Steam Valve", -3f, 1f));
        Assert.False(Heater.IsWorking.Value);
        Output.Lines.Clear();
        InputPlayer.Run(Turn("Steam Valve", 3f, 0.5f));
        Assert.False(Heater.IsWorking.Value);
        Assert.Contains("[Log] [Notification] Steam Heater requires repair", Output.Lines);

        InputPlayer.Run(Turn("Steam Valve", -3f, 1f));
        InputPlayer.Run("walk Wrench", "look Wrench", "press Interaction", "wait 0.3");
        InputPlayer.Run(Turn("Heater Screw A", -5f, 3.5f));
        InputPlayer.Run(Turn("Heater Screw B", -5f, 3.5f));
        Assert.All(new[] { "Heater Screw A", "Heater Screw B" }, screw => Assert.Equal(0f, Find(screw).GetComponent<MaintenanceElement>().Value.Value));
        InputPlayer.Run("look Steam Heater");
        Assert.Equal("Technical status: General/Operational (100%)", Output.InfoRows().First());
    }

    // F8 mistake: a screw of the working heater cannot be tightened.
    [Fact]
    public void ScrewOfTheWorkingHeaterCannotBeTightened()
    {
        InputPlayer.Play(FuelTheFurnace);
        InputPlayer.Run(Turn("Steam Valve", 3f, 1f));
        InputPlayer.Run("wait 2");
        InputPlayer.Run("walk Wrench", "look Wrench", "press Interaction", "wait 0.3");
        InputPlayer.Run(Turn("Heater Screw A", -5f, 1f));

        Assert.True(Heater.IsWorking.Value);
        Assert.DoesNotContain("[Log] [MachineElementController] Start use Wrench", Output.Lines);
    }

    // F10: the module used on the heater installs its analog thermometer, with no pop-up (the
    // module names none); used again it is refused, as that upgrade is already installed.
    [Fact]
    public void ModuleInstallsTheThermometerOnceOnly()
    {
        InputPlayer.Play("walk Thermometer Module", "look Thermometer Module", "press Interaction", "wait 0.3");
        Assert.False(Find("Thermometer Slot").transform.GetChild(0).gameObject.activeSelf);
        InputPlayer.Run("walk Steam Heater", "look Steam Heater", "press Interaction", "wait 0.5");

        Assert.True(Find("Digital Thermometer").activeInHierarchy);
        Assert.Contains("[Info] Unlocks/HeaterDigitalThermometer: General/Installed", Output.InfoRows().Select(row => "[Info] " + row));
        InputPlayer.Run("look Steam Heater", "press Interaction", "wait 0.5");
        Assert.Single(Output.Lines, "[Log] [Notification] Unlocks/HeaterDigitalThermometer");
        Assert.DoesNotContain("[Log] [Window Manager] Opened More Info PopUp", Output.Lines);
    }

    // F9: cleaning the spare form takes out the chocolate left in it.
    [Fact]
    public void CleaningTheFormEmptiesIt()
    {
        InputPlayer.Play("walk Dirty Form", "look Dirty Form");
        Assert.StartsWith("Parameters/Chocolate Type/None: 30g", Output.InfoRows().First());
        InputPlayer.Run("press Interaction", "wait 0.2");

        Assert.Equal(new[] { "Empty", "Capacity: 100g" }, Output.InfoRows());
    }

    // F9 mistake: a form with nothing inside offers no cleaning.
    [Fact]
    public void EmptyFormOffersNoCleaning()
    {
        InputPlayer.Play("walk Dirty Form", "look Dirty Form");
        var interaction = Object.FindObjectOfType<PlayerInteraction>();
        Assert.IsType<CleanAction>(interaction.GetAvailableAction(InteractionType.PrimaryInteraction));
        InputPlayer.Run("press Interaction", "wait 0.2");

        Assert.Null(interaction.GetAvailableAction(InteractionType.PrimaryInteraction));
    }

    private static readonly string[] PullTheCustomizationHandle =
    {
        "walk Customization Machine", "look Customization Handle", "axis Look Vertical 3", "look Customization Handle",
        "hold Interaction 0.5", "axis Look Vertical 0", "wait 0.2"
    };

    /// <summary>Clicks a button of the open customization window, as the cursor would.</summary>
    private static UnityEngine.UI.Button Button(string name) =>
        EngineLoop.AllGameObjects().Last(item => item.name == name && item.activeInHierarchy).GetComponent<UnityEngine.UI.Button>();

    private static string Label(string name) =>
        EngineLoop.AllGameObjects().Last(item => item.name == name && item.activeInHierarchy).GetComponent<TMPro.TMP_Text>().text;

    // F11: pulling the handle opens the window on the wall's first other style; accepting it
    // restyles the wall and charges its price.
    [Fact]
    public void CustomizingTheWallChargesTheStyle()
    {
        InputPlayer.Play(PullTheCustomizationHandle);
        Assert.Contains("[Log] [Window Manager] Opened Customization Window", Output.Lines);
        Assert.Equal("300", Label("Price"));
        InputPlayer.Run("click Customization Window(Clone)/Accept");

        Assert.Contains(Output.Lines, line => line.StartsWith("[Funds] 700"));
        Assert.Equal(MaterialType.Style1, Find("Customizable Wall").GetComponent<Customizable>().CurrentMaterialType);
    }

    // F11: the bought style stays when the window is opened again and left with Back.
    [Fact]
    public void ReopenedCustomizationKeepsTheBoughtStyle()
    {
        InputPlayer.Play(PullTheCustomizationHandle);
        InputPlayer.Run("click Customization Window(Clone)/Accept", "wait 0.5");
        InputPlayer.Run(PullTheCustomizationHandle);
        InputPlayer.Run("click Customization Window(Clone)/Back", "wait 0.5");

        Assert.Equal(MaterialType.Style1, Find("Customizable Wall").GetComponent<Customizable>().CurrentMaterialType);
    }

    // F11: the handle let go half-way springs back; grabbed again at once, it follows the pull
    // (the spring-back no longer holds it) and opens the window.
    [Fact]
    public void HandleGrabbedAgainWhileSpringingBackOpensTheWindow()
    {
        InputPlayer.Play("walk Customization Machine", "look Customization Handle", "axis Look Vertical 1", "look Customization Handle",
            "hold Interaction 0.25", "axis Look Vertical 0", "look Customization Handle", "axis Look Vertical 1", "look Customization Handle",
            "hold Interaction 0.6", "axis Look Vertical 0");

        Assert.Contains("[Log] [Window Manager] Opened Customization Window", Output.Lines);
    }

    // F11 mistake: a style dearer than the funds blocks accepting.
    [Fact]
    public void StyleOverTheFundsBlocksAccept()
    {
        InputPlayer.Play(PullTheCustomizationHandle);
        InputPlayer.Run("click Customization Window(Clone)/Right");

        Assert.Equal("5000", Label("Price"));
        Assert.False(Button("Accept").interactable);
        Assert.True(Find("Warning").activeInHierarchy);
    }
}

