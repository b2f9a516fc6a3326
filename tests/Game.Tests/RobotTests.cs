using System.Linq;
using UnityEngine;
using Xunit;

public class RobotTests
{
    private static AIController Robot => Object.FindObjectOfType<AIController>();

    private static T Find<T>(string name) where T : Component =>
        EngineLoop.AllGameObjects().First(item => item.name == name).GetComponent<T>();

    private static string[] Labels() =>
        Object.FindObjectOfType<AdditionalActions>().GetComponentsInChildren<TMPro.TMP_Text>().Select(text => text.text).ToArray();

    /// <summary>The first reputation star (the debug panel's +100) brings the docking station; by 5.5 s the robot has left it.</summary>
    private static readonly string[] Start = { "wait 1", "click Reputation/100", "wait 4.5" };

    private static string[] Lines(params string[][] parts) => parts.SelectMany(part => part).ToArray();

    /// <summary>Pulls the station's lever by hand: hold Interaction on it and move the view; let go, it springs back.</summary>
    private static readonly string[] PullStationLever =
        { "walk Docking Station Lever", "look Docking Station Lever", "axis Look Horizontal 3", "look Docking Station Lever", "hold Interaction 2.5", "axis Look Horizontal 0", "wait 0.1" };

    /// <summary>The phone menu's command that sets the silo's lever to 0.7.</summary>
    private static readonly string[] ControlSiloLever =
        { "press Phone", "click Control >", "click Machines/Cocoa Silo >", "click Machines/Cocoa Silo", "set Robot Command Slider(Clone) 0.7", "click OK" };

    private static readonly string[] CarrySackToStorage =
        { "walk Cocoa Sack", "look Cocoa Sack", "press Secondary Interaction", "click Take item to >", "click Locations/Storage" };

    // R1: the phone key opens the robot's menu with its entries once the docking station is
    // unlocked (locked, it opens nothing); pressed again, the menu hides and closes.
    [Fact]
    public void PhoneOpensAndClosesTheCommandMenuOnceTheStationIsUnlocked()
    {
        InputPlayer.Play("wait 5.5", "press Phone");
        Assert.DoesNotContain(Output.Lines, line => line.Contains("Opened Robot Command Menu"));

        InputPlayer.Run("click Reputation/100", "press Phone");
        Assert.Contains("[Log] [Window Manager] Opened Robot Command Menu", Output.Lines);
        Assert.Equal(new[] { "Use >", "Control >", "Factory maintenance >", "Send to the docking station" }, Labels());

        InputPlayer.Run("press Phone");
        Assert.Contains("[Log] [Window Manager] Closed Robot Command Menu", Output.Lines);
        Assert.Null(Object.FindObjectOfType<AdditionalActions>());
        Assert.False(Object.FindObjectOfType<InteractableSelector>().Blocked);
    }

    // R2: the robot sets the silo's lever to the value chosen, then tightens the heater's loose screw.
    [Fact]
    public void RobotControlsTheSiloLeverAndTightensTheHeaterScrews()
    {
        InputPlayer.Play(Lines(Start, ControlSiloLever,
            new[] { "press Phone", "click Factory maintenance >", "click Tighten the screws of Machines/Heater", "wait 25" }));
        Assert.Equal(0.7f, Find<MachineElement>("Cocoa Silo Lever").Value.Value, 2);
        Assert.Equal(0f, Find<MaintenanceElement>("Heater Screw Left").Value.Value);
        Assert.False(Robot.HasCommands);
    }

    // R2 mistake: without its machine-interaction function the robot is given no command.
    [Fact]
    public void RobotWithoutTheFunctionGetsNoCommand()
    {
        FactoryScene.Build(scene => scene.RobotWithout(AIFunctionType.MachineInteraction));
        InputPlayer.Run(Lines(Start, ControlSiloLever, new[] { "wait 10" }));
        Assert.Equal(0f, Find<MachineElement>("Cocoa Silo Lever").Value.Value);
        Assert.False(Robot.HasCommands);
    }

    // R3: the robot carries the sack to the storage corner, then puts a coal into the furnace.
    [Fact]
    public void RobotCarriesTheSackAndFeedsTheFurnace()
    {
        InputPlayer.Play(Lines(Start, CarrySackToStorage, new[] { "wait 15" }));
        Assert.True(Vector3.Distance(Find<Transform>("Cocoa Sack").position, new Vector3(12.5f, 0.1f, 0.5f)) < 0.5f);
        Assert.True(Robot.AIHand.IsHandEmpty);

        InputPlayer.Run("walk Coal", "look Coal", "press Secondary Interaction", "click Use item on >", "click Machines/Furnace", "wait 30");
        Assert.Contains("[Log] [Notification] Ingredients/Type/Coal added to the furnace", Output.Lines);
        Assert.Equal(2, EngineLoop.AllGameObjects().Count(item => item.GetComponent<IngredientCoal>() != null));
    }

    // R3 mistake: with the sack in its hand the robot is not sent for the energy cell.
    [Fact]
    public void RobotWithAFullHandIsNotSentForAnotherItem()
    {
        InputPlayer.Play(Lines(Start, new[] { "walk Cocoa Sack", "look Cocoa Sack", "press Drop Item", "wait 10",
            "walk Energy Cell", "look Energy Cell", "press Drop Item", "wait 0.5" }));
        Assert.Equal("Cocoa Sack", Robot.AIHand.ItemInHand.name);
        Assert.False(Robot.HasCommands);
    }

    // R4: from the handbook's warehouse page the robot fetches the sugar crate to the player; with
    // the crate in the player's hand the warehouse holds none, so a second fetch sends it nowhere.
    [Fact]
    public void RobotFetchesTheCrateFromTheWarehouse()
    {
        string[] fetch = { "press Inventory", "wait 1", "click WarehousePage Bookmark", "click Warehouse Item(Clone)/_fetchToPlayerButton" };
        InputPlayer.Play(Lines(Start, fetch, new[] { "press Inventory", "wait 15" }));
        Assert.True(Vector3.Distance(Find<Transform>("Sugar Crate").position, Object.FindObjectOfType<CharacterHand>().transform.position) < 2f);
        InputPlayer.Run("look Sugar Crate", "press Interaction", "wait 1");
        Assert.Equal("Sugar Crate", Object.FindObjectOfType<CharacterHand>().ItemInHand.name);

        InputPlayer.Run(fetch);
        Assert.False(Robot.HasCommands);
        Assert.Equal("Sugar Crate", Object.FindObjectOfType<CharacterHand>().ItemInHand.name);
    }

    // R5: pulling the station's lever calls the robot in and docks it (pulled again before the
    // lever came back, the station is unavailable); docked, its menu offers no commands;
    // pulled once more, the robot leaves.
    [Fact]
    public void StationLeverDocksAndReleasesTheRobot()
    {
        InputPlayer.Play(Lines(Start, ControlSiloLever, new[] { "wait 10" }, PullStationLever));
        Assert.False(Find<AIDockingStation>("Docking Station").CanBeInteractedWith(out var reasons));
        Assert.Contains(FailureReason.Unavailable, reasons);
        InputPlayer.Run("wait 8");
        Assert.True(Robot.IsInMaintenanceMode);
        Assert.True(Robot.IsInDockingStation);
        Assert.Equal(Vector3.zero, Robot.RichAI.transform.position - new Vector3(10.5f, 0f, -2f));
        InputPlayer.Run("press Phone");
        Assert.Equal(new[] { "No available commands" }, Labels());

        InputPlayer.Run(Lines(new[] { "press Phone" }, PullStationLever, new[] { "wait 6" }));
        Assert.False(Robot.IsInMaintenanceMode);
        Assert.False(Robot.IsInDockingStation);
        Assert.Null(Robot.RichAI.transform.parent);
    }

    // R6: away from its station the battery drains; at 10 or less the robot goes back and docks
    // and the station charges it; an energy cell used on it adds its 30.
    [Fact]
    public void DrainedRobotDocksItselfAndRecharges()
    {
        InputPlayer.Play(Lines(Start, ControlSiloLever, new[] { "wait 62" }));
        Assert.True(Robot.IsInMaintenanceMode);
        Assert.True(Robot.IsInDockingStation);

        InputPlayer.Run("walk Energy Cell", "look Energy Cell", "press Interaction", "wait 0.3", "walk Nougat(Clone)", "look Nougat(Clone)");
        float before = Robot.CurrentEnergy.Value;
        InputPlayer.Run("press Interaction");
        Assert.True(Robot.CurrentEnergy.Value - before >= 30f);
        Assert.DoesNotContain(EngineLoop.AllGameObjects(), item => item.name == "Energy Cell");
    }

    // R7: a module used on the robot out of its station stays in the player's hand; sent to its
    // station from the phone menu, the docked robot takes it and gains its function.
    [Fact]
    public void ModuleInstallsOnTheDockedRobotOnly()
    {
        InputPlayer.Play(Lines(Start, new[] { "walk Robot Communication Module", "look Robot Communication Module", "press Interaction", "wait 0.3",
            "walk Nougat(Clone)", "look Nougat(Clone)", "press Interaction", "wait 0.5" }));
        Assert.Equal("Robot Communication Module", Object.FindObjectOfType<CharacterHand>().ItemInHand.name);
        Assert.False(Robot.AIUpgradeManager.IsFunctionUnlocked(AIFunctionType.Communication));

        InputPlayer.Run("press Phone", "click Send to the docking station", "wait 8", "walk Nougat(Clone)", "look Nougat(Clone)", "press Interaction", "wait 0.5");
        Assert.True(Robot.AIUpgradeManager.IsFunctionUnlocked(AIFunctionType.Communication));
        Assert.True(Object.FindObjectOfType<CharacterHand>().IsHandEmpty);
    }

    // R8: cancelling all commands stops the robot before it sets the lever, and the carry queued
    // behind it never runs.
    [Fact]
    public void CancelAllDropsTheRunningAndTheQueuedCommands()
    {
        InputPlayer.Play(Lines(Start, ControlSiloLever, CarrySackToStorage, new[] { "press Phone", "click Cancel all commands", "wait 20" }));
        Assert.Equal(0f, Find<MachineElement>("Cocoa Silo Lever").Value.Value);
        Assert.Equal(new Vector3(9f, 0.1f, 1.5f), Find<Transform>("Cocoa Sack").position);
        Assert.False(Robot.HasCommands);
    }

    // R7/R8: once a menu closed by a chosen command, Abort closes the next menu as well.
    [Fact]
    public void AbortClosesAMenuOpenedAfterACommand()
    {
        InputPlayer.Play(Lines(Start, ControlSiloLever, new[] { "press Phone", "press Abort" }));
        Assert.DoesNotContain(Output.Lines, line => line.StartsWith("[Exception]"));
        Assert.Null(Object.FindObjectOfType<AdditionalActions>());
    }

    /// <summary>Opens the handbook's robot page and adds an automation: when the furnace's trigger matches, send the robot to its station.</summary>
    private static string[] Automation(int triggerType, int comparison) =>
        new[] { "press Inventory", "wait 1", "click NugatPage Bookmark", "click Add Automation", "type Automation Name Feed Dock", "set Automation Machine 1",
            $"set Automation Trigger Type {triggerType}", $"set Comparison {comparison}", "set Slider 5", "set Automation Action Type 3", "click Automation Save",
            "press Inventory", "wait 1.5" };

    // R9: an automation named and made on the robot page (when the furnace holds 5 or more fuel,
    // send the robot to its station) makes the robot dock once the player feeds the furnace.
    [Fact]
    public void SavedAutomationSendsTheRobotWhenTheFurnaceIsFed()
    {
        InputPlayer.Play(Lines(Start, Automation(1, 5),
            new[] { "walk Coal", "look Coal", "press Interaction", "wait 0.3", "walk Furnace", "look Furnace", "press Interaction", "wait 10" }));
        Assert.Equal("Feed Dock", InputPlayer.Find("Automation Item Name")?.GetComponent<TMPro.TMP_Text>().text);
        Assert.True(Robot.IsInMaintenanceMode);
        Assert.True(Robot.IsInDockingStation);
    }

    // R9 mistake: a working-status (bool) trigger offers no ordering comparison in the editor, and
    // the manager refuses one.
    [Fact]
    public void BoolTriggerRefusesAnOrderingComparison()
    {
        InputPlayer.Play(Lines(Start, new[] { "press Inventory", "wait 1", "click NugatPage Bookmark", "click Add Automation", "set Automation Machine 1",
            "set Automation Trigger Type 0", "set Comparison 1" }));
        Assert.Contains(Output.Lines, line => line == "nothing to use: Comparison");
        var furnace = Object.FindObjectOfType<Furnace>();
        var config = new AutomationConfig(furnace, AutomationActionType.UseDockingStation, new IParameter[]
        {
            new Parameter<bool>(ParameterType.TriggerValue, true),
            new Parameter<TriggerType>(ParameterType.TriggerType, TriggerType.WorkingStatus),
            new Parameter<ComparisonType>(ParameterType.ComparisonType, ComparisonType.IsGreater)
        });
        var refusal = Record.Exception(() => Object.FindObjectOfType<AutomationManager>().AddAutomation(config));
        Assert.Equal("Comparison type for bool value must be IsEqual or IsNotEqual", Assert.IsType<System.ArgumentException>(refusal.InnerException).Message);
    }
}
