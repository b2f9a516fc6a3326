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

    /// <summary>Clicks the menu button with this label, as the player's cursor does.</summary>
    private static void Click(string label)
    {
        Object.FindObjectsOfType<UnityEngine.UI.Button>().First(button => button.gameObject.activeInHierarchy &&
            button.GetComponentInChildren<TMPro.TMP_Text>()?.text == label).onClick.Invoke();
        InputPlayer.Wait(0.1f);
    }

    /// <summary>Pulls a control to the value over time and lets the loop run, as the player's hand does.</summary>
    private static void Pull(string control, float value)
    {
        Find<MachineElement>(control).ChangeValue(value, true);
        InputPlayer.Wait(1.5f);
    }

    /// <summary>Starts the factory, lets the robot leave its station, unlocks the station as progress does and opens the menu.</summary>
    private static void OpenMenu()
    {
        InputPlayer.Play("wait 5.5");
        Object.FindObjectOfType<ProgressionManager>().UnlockUpgrade(UnlockType.DockingStation);
        InputPlayer.Run("press Phone");
    }

    private static void CommandSiloLever()
    {
        OpenMenu();
        Click("Use >");
        Click("Machines/Cocoa Silo >");
        Click("Machines/Cocoa Silo");
    }

    // R1: the phone key opens the robot's menu with its entries; while the docking station is
    // still locked it opens nothing.
    [Fact]
    public void PhoneOpensTheCommandMenuOnceTheStationIsUnlocked()
    {
        InputPlayer.Play("wait 5.5", "press Phone");
        Assert.DoesNotContain(Output.Lines, line => line.Contains("Opened Robot Command Menu"));

        Object.FindObjectOfType<ProgressionManager>().UnlockUpgrade(UnlockType.DockingStation);
        InputPlayer.Run("press Phone");
        Assert.Contains("[Log] [Window Manager] Opened Robot Command Menu", Output.Lines);
        Assert.Equal(new[] { "Use >", "Control >", "Send to the docking station" }, Labels());
    }

    // R2: the robot walks to the silo's lever and sets it; the player's menu closes.
    [Fact]
    public void RobotSetsTheSiloLeverOnCommand()
    {
        CommandSiloLever();
        Assert.Contains("[Log] [Window Manager] Closed Robot Command Menu", Output.Lines);
        InputPlayer.Wait(8f);
        Assert.Equal(1f, Find<MachineElement>("Cocoa Silo Lever").Value.Value);
        Assert.True(Vector3.Distance(Robot.RichAI.transform.position, new Vector3(11f, 0f, 1f)) < 2.5f);
    }

    // R2 mistake: without the machine function the use and control entries are not offered.
    [Fact]
    public void LockedFunctionLeavesTheMachineEntriesOut()
    {
        InputPlayer.Play("wait 5.5");
        Object.FindObjectOfType<AIUpgradeManager>().LockFunction(AIFunctionType.MachineInteraction);
        Object.FindObjectOfType<ProgressionManager>().UnlockUpgrade(UnlockType.DockingStation);
        InputPlayer.Run("press Phone");
        Assert.Equal(new[] { "Send to the docking station" }, Labels());
    }

    // R3: the robot's menu for a cocoa sack sends the robot to carry it to the storage corner.
    [Fact]
    public void RobotCarriesTheSackToStorage()
    {
        InputPlayer.Play("wait 5.5", "walk Cocoa Sack", "look Cocoa Sack", "press Secondary Interaction");
        Click("Take item to >");
        Click("Locations/Storage");
        InputPlayer.Wait(15f);
        Assert.True(Vector3.Distance(Find<Transform>("Cocoa Sack").position, new Vector3(12.5f, 0.1f, 0.5f)) < 0.5f);
        Assert.True(Robot.AIHand.IsHandEmpty);
        InputPlayer.Run("walk Cocoa Sack", "look Cocoa Sack", "press Interaction", "wait 0.3");
        Assert.Equal("Cocoa Sack", Object.FindObjectOfType<CharacterHand>().ItemInHand.name);
    }

    // R3 mistake: with its hand full the robot is not sent to pick up the sack.
    [Fact]
    public void RobotWithAFullHandIsNotSentForTheSack()
    {
        InputPlayer.Play("wait 5.5");
        Object.FindObjectOfType<AIInventory>().TryAddItemToContainer(Find<ServiceLocator>("Energy Cell"));
        InputPlayer.Run("walk Cocoa Sack", "look Cocoa Sack", "press Drop Item");
        Assert.False(Robot.HasCommands);
        Assert.Equal("Energy Cell", Robot.AIHand.ItemInHand.name);
    }

    // R4: from the warehouse page the robot fetches the sugar crate and brings it to the player;
    // an item not stocked in the warehouse sends it nowhere.
    [Fact]
    public void RobotFetchesACrateFromTheWarehouse()
    {
        FactoryScene scene = InputPlayer.Play("wait 5.5");
        var page = scene.Root.GetComponentInChildren<BookWarehousePage>(true);
        page.FetchItemFromWarehouse(Find<ItemDataContainer>("Cocoa Sack").ItemData, true);
        Assert.False(Robot.HasCommands);

        page.FetchItemFromWarehouse(Find<ItemDataContainer>("Sugar Crate").ItemData, true);
        InputPlayer.Wait(10f);
        Assert.True(Vector3.Distance(Find<Transform>("Sugar Crate").position, Object.FindObjectOfType<CharacterHand>().transform.position) < 2f);
        InputPlayer.Run("look Sugar Crate", "press Interaction", "wait 1");
        Assert.Equal("Sugar Crate", Object.FindObjectOfType<CharacterHand>().ItemInHand.name);
        Assert.False(Robot.HasCommands);
    }

    // R5: pulling the station's control calls the robot in and docks it; pulling it again once
    // the control came back releases it. Pulled again before it came back, the station is
    // unavailable.
    [Fact]
    public void StationControlDocksAndReleasesTheRobot()
    {
        InputPlayer.Play("wait 5.5");
        Robot.RichAI.transform.position = new Vector3(8f, 0f, 0f);
        Pull("Docking Station Lever", 1f);
        Assert.False(Find<AIDockingStation>("Docking Station").CanBeInteractedWith(out var reasons));
        Assert.Contains(FailureReason.Unavailable, reasons);
        Pull("Docking Station Lever", 0f);
        InputPlayer.Wait(3f);
        Assert.True(Robot.IsInMaintenanceMode);
        Assert.True(Robot.IsInDockingStation);
        Assert.Equal(Vector3.zero, Robot.RichAI.transform.position - new Vector3(10.5f, 0f, -2f));

        InputPlayer.Wait(5f);
        Pull("Docking Station Lever", 1f);
        Assert.False(Robot.IsInMaintenanceMode);
        InputPlayer.Wait(5f);
        Assert.False(Robot.IsInDockingStation);
        Assert.Null(Robot.RichAI.transform.parent);
    }

    // R6: away from its station the battery drains; at 10 or less the robot goes back and docks,
    // and the station charges it again; an energy cell used on it adds its 30.
    [Fact]
    public void DrainedRobotDocksItselfAndRecharges()
    {
        InputPlayer.Play("wait 5.5");
        Robot.RichAI.transform.position = new Vector3(10.5f, 0f, 0.5f);
        InputPlayer.Wait(1f);
        Assert.Equal(98f, Robot.CurrentEnergy.Value, 0.1f);
        Robot.CurrentEnergy.Value = 12f;
        InputPlayer.Wait(20f);
        Assert.True(Robot.IsInMaintenanceMode);
        Assert.True(Robot.IsInDockingStation);
        Assert.True(Robot.CurrentEnergy.Value > 30f);

        InputPlayer.Run("walk Energy Cell", "look Energy Cell", "press Interaction", "wait 0.3", "walk Nougat(Clone)", "look Nougat(Clone)");
        Robot.CurrentEnergy.Value = 40f;
        InputPlayer.Run("press Interaction");
        Assert.Equal(70f + 0.1f * 7f, Robot.CurrentEnergy.Value, 0.5f);
        Assert.DoesNotContain(EngineLoop.AllGameObjects(), item => item.name == "Energy Cell");
    }

    // R7: a module used on the docked robot installs its function; on a robot out of its station
    // it stays in the player's hand.
    [Fact]
    public void ModuleInstallsOnTheDockedRobotOnly()
    {
        InputPlayer.Play("wait 5.5", "walk Robot Communication Module", "look Robot Communication Module", "press Interaction", "wait 0.3",
            "walk Nougat(Clone)", "look Nougat(Clone)", "press Interaction", "wait 0.5");
        Assert.Equal("Robot Communication Module", Object.FindObjectOfType<CharacterHand>().ItemInHand.name);
        Assert.False(Robot.AIUpgradeManager.IsFunctionUnlocked(AIFunctionType.Communication));

        Pull("Docking Station Lever", 1f);
        Pull("Docking Station Lever", 0f);
        InputPlayer.Run("wait 6", "look Nougat(Clone)", "press Interaction", "wait 0.5");
        Assert.True(Robot.AIUpgradeManager.IsFunctionUnlocked(AIFunctionType.Communication));
        Assert.True(Object.FindObjectOfType<CharacterHand>().IsHandEmpty);
    }

    /// <summary>Picks the option of a dropdown whose text ends with the given text.</summary>
    private static void Choose(string dropdown, string option)
    {
        var list = EngineLoop.AllGameObjects().Last(item => item.name == dropdown && item.activeInHierarchy).GetComponent<TMPro.TMP_Dropdown>();
        list.value = list.options.FindIndex(item => item.text.EndsWith(option));
    }

    // R9: an automation made in the editor (when the silo holds 50 or more, send the robot to
    // its station) makes the robot act once the silo's amount matches.
    [Fact]
    public void SavedAutomationSendsTheRobotWhenTheSiloFills()
    {
        FactoryScene scene = InputPlayer.Play("wait 5.5");
        var page = scene.Root.GetComponentInChildren<BookNugatPage>(true);
        if (EngineLoop.GetField(page, "_automationEditor") == null)
        {
            FactoryScene.Set(page, "_automationEditor", Object.FindObjectOfType<AutomationEditor>(true));
            FactoryScene.Set(page, "_automationItemPrefab", scene.AutomationItemPrefab);
            FactoryScene.Set(page, "_spawnContent", scene.AutomationList);
        }
        page.OnAddNewAutomation();
        Choose("Automation Machine", "Cocoa Silo");
        Choose("Automation Trigger Type", "CurrentAmount");
        Choose("Comparison", "IsGreaterOrEqual");
        EngineLoop.AllGameObjects().First(item => item.name == "Slider" && item.activeInHierarchy).GetComponent<UnityEngine.UI.Slider>().value = 50f;
        Choose("Automation Action Type", "UseDockingStation");
        Find<UnityEngine.UI.Button>("Automation Save").onClick.Invoke();

        Robot.RichAI.transform.position = new Vector3(10.5f, 0f, 0.5f);
        Find<MachineTriggerable>("Cocoa Silo").Amount.Value = 60;
        InputPlayer.Wait(6f);
        Assert.True(Robot.IsInMaintenanceMode);
        Assert.True(Robot.IsInDockingStation);
    }

    // R9 mistake: a working-status (bool) trigger compared by order is refused.
    [Fact]
    public void BoolTriggerRefusesAnOrderingComparison()
    {
        InputPlayer.Play("wait 0.5");
        var silo = Find<MachineTriggerable>("Cocoa Silo");
        var config = new AutomationConfig(silo, AutomationActionType.UseDockingStation, new IParameter[]
        {
            new Parameter<bool>(ParameterType.TriggerValue, true),
            new Parameter<TriggerType>(ParameterType.TriggerType, TriggerType.WorkingStatus),
            new Parameter<ComparisonType>(ParameterType.ComparisonType, ComparisonType.IsGreater)
        });
        Assert.ThrowsAny<System.Exception>(() => Object.FindObjectOfType<AutomationManager>().AddAutomation(config));
        Assert.Empty(silo.Triggers);
    }

    // R8: cancelling all commands stops the robot before it sets the lever, and its queue
    // empties.
    [Fact]
    public void CancelAllStopsTheRobot()
    {
        CommandSiloLever();
        InputPlayer.Run("wait 0.3", "press Phone");
        Click("Cancel all commands");
        InputPlayer.Wait(8f);
        Assert.Equal(0f, Find<MachineElement>("Cocoa Silo Lever").Value.Value);
        Assert.False(Robot.HasCommands);
    }
}
