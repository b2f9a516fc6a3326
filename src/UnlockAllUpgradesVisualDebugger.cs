/*
 * Builds a panel of debug buttons that unlock progression through the progression manager. Three
 * buttons unlock everything: one by reputation level count, and two that unlock all unlockables,
 * with or without notifications. The remaining buttons unlock either single upgrades or a machine
 * or door paired with its blocker (cloth or planks), each labelled by the card path given to
 * CreateUnlockButtonAction. Single and paired unlocks always request notifications. No buttons are
 * added when the progression manager is missing, and every action checks again for the managers it
 * uses.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class UnlockAllUpgradesVisualDebugger : VisualDebugger
{
    [ServiceLocatorComponent] protected ProgressionManager _progressionManager;
    [ServiceLocatorComponent] protected ReputationManager _reputationManager;

    public override void CustomStart()
    {
        base.CustomStart();

        if (_progressionManager == null)
            return;

        AddButton(this, (Button button) => UnlockAllFromReputation(), buttonText: "Unlock All From Reputation");
        // The two unlock-all buttons differ only in the showNotification flag passed to UnlockAll.
        AddButton(this, (Button button) => UnlockAllUnlockables(showNotification: false), buttonText: "Unlock All WITHOUT Notifications", buttonColor: Color.green);
        AddButton(this, (Button button) => UnlockAllUnlockables(showNotification: true), buttonText: "Unlock All WITH Notifications", buttonColor: Color.yellow);

        // Each set pairs a machine with its cloth blocker, and one click unlocks both in a single
        // UnlockUpgrades call. The button text is "Unlock Machines + Blockers >>", and the child
        // text is the name of the set's first enumerated element.
        CreateUnlockButtonAction("Machines + Blockers", new HashSet<UnlockType> { UnlockType.Melanger, UnlockType.MelangerCloth });
        CreateUnlockButtonAction("Machines + Blockers", new HashSet<UnlockType> { UnlockType.TemperingMachine, UnlockType.TemperingMachineCloth });
        CreateUnlockButtonAction("Machines + Blockers", new HashSet<UnlockType> { UnlockType.Furnace, UnlockType.FurnaceCloth });
        CreateUnlockButtonAction("Machines + Blockers", new HashSet<UnlockType> { UnlockType.Heater, UnlockType.HeaterCloth });
        CreateUnlockButtonAction("Machines + Blockers", new HashSet<UnlockType> { UnlockType.PackagingMachine, UnlockType.PackagingMachineCloth });
        CreateUnlockButtonAction("Machines + Blockers", new HashSet<UnlockType> { UnlockType.CustomizationMachine, UnlockType.CustomizationMachineCloth });
        CreateUnlockButtonAction("Machines + Blockers", new HashSet<UnlockType> { UnlockType.Press, UnlockType.PressCloth });
        CreateUnlockButtonAction("Machines + Blockers", new HashSet<UnlockType> { UnlockType.VendingMachine, UnlockType.VendingMachineCloth });
        CreateUnlockButtonAction("Machines + Blockers", new HashSet<UnlockType> { UnlockType.ToppingMachine, UnlockType.ToppingMachineCloth });
        // Door sets pair each door with its planks blocker under the "Passages + Blockers" label.
        CreateUnlockButtonAction("Passages + Blockers", new HashSet<UnlockType> { UnlockType.ProductionHallDoor, UnlockType.ProductionHallDoorPlanks });
        CreateUnlockButtonAction("Passages + Blockers", new HashSet<UnlockType> { UnlockType.BoilerRoomDoor, UnlockType.BoilerRoomDoorPlanks });
        CreateUnlockButtonAction("Passages + Blockers", new HashSet<UnlockType> { UnlockType.OfficeDoor, UnlockType.OfficeDoorPlanks });
        CreateUnlockButtonAction("Passages + Blockers", new HashSet<UnlockType> { UnlockType.MysteriousPassageDoor, UnlockType.MysteriousPassageDoorPlanks });
        CreateUnlockButtonAction("Passages + Blockers", new HashSet<UnlockType> { UnlockType.BasementDoor, UnlockType.BasementDoorPlanks });
        // Single-type buttons follow in three groups (machines, then passages, then blockers), and
        // each unlocks one UnlockType with a notification.
        CreateUnlockButtonAction("Machines", UnlockType.Melanger);
        CreateUnlockButtonAction("Machines", UnlockType.TemperingMachine);
        CreateUnlockButtonAction("Machines", UnlockType.Furnace);
        CreateUnlockButtonAction("Machines", UnlockType.Heater);
        CreateUnlockButtonAction("Machines", UnlockType.PackagingMachine);
        CreateUnlockButtonAction("Machines", UnlockType.CustomizationMachine);
        CreateUnlockButtonAction("Machines", UnlockType.Press);
        CreateUnlockButtonAction("Machines", UnlockType.VendingMachine);
        CreateUnlockButtonAction("Machines", UnlockType.ToppingMachine);
        CreateUnlockButtonAction("Passages", UnlockType.ProductionHallDoor);
        CreateUnlockButtonAction("Passages", UnlockType.BoilerRoomDoor);
        CreateUnlockButtonAction("Passages", UnlockType.OfficeDoor);
        CreateUnlockButtonAction("Passages", UnlockType.MysteriousPassageDoor);
        CreateUnlockButtonAction("Passages", UnlockType.BasementDoor);
        // The Blockers group covers both the machine cloths and the door planks under one label.
        CreateUnlockButtonAction("Blockers", UnlockType.MelangerCloth);
        CreateUnlockButtonAction("Blockers", UnlockType.TemperingMachineCloth);
        CreateUnlockButtonAction("Blockers", UnlockType.FurnaceCloth);
        CreateUnlockButtonAction("Blockers", UnlockType.HeaterCloth);
        CreateUnlockButtonAction("Blockers", UnlockType.PackagingMachineCloth);
        CreateUnlockButtonAction("Blockers", UnlockType.CustomizationMachineCloth);
        CreateUnlockButtonAction("Blockers", UnlockType.PressCloth);
        CreateUnlockButtonAction("Blockers", UnlockType.VendingMachineCloth);
        CreateUnlockButtonAction("Blockers", UnlockType.ToppingMachineCloth);
        CreateUnlockButtonAction("Blockers", UnlockType.ProductionHallDoorPlanks);
        CreateUnlockButtonAction("Blockers", UnlockType.BoilerRoomDoorPlanks);
        CreateUnlockButtonAction("Blockers", UnlockType.OfficeDoorPlanks);
        CreateUnlockButtonAction("Blockers", UnlockType.MysteriousPassageDoorPlanks);
        CreateUnlockButtonAction("Blockers", UnlockType.BasementDoorPlanks);
    }

    /// <summary>
    /// For cardPath "Machines", the label becomes "Unlock Machines &gt;&gt;", and the type's name
    /// is passed as textOnChildObject.
    /// </summary>
    void CreateUnlockButtonAction(string cardPath, UnlockType unlockType)
    {
        AddButton(this, (Button button) => Unlock(unlockType), buttonText: "Unlock " + cardPath + " >>", textOnChildObject: unlockType.ToString());
    }

    /// <summary>
    /// The set must not be empty, because First() throws on an empty sequence. Only the first
    /// element's name appears on the button, but the whole set is unlocked.
    /// </summary>
    void CreateUnlockButtonAction(string cardPath, HashSet<UnlockType> unlockTypes)
    {
        AddButton(this, (Button button) => Unlock(unlockTypes), buttonText: "Unlock " + cardPath + " >>", textOnChildObject: unlockTypes.First().ToString());
    }

    /// <summary>
    /// showNotification is forwarded unchanged to UnlockAll.
    /// </summary>
    void UnlockAllUnlockables(bool showNotification)
    {
        if (_progressionManager == null)
            return;

        _progressionManager.UnlockAll(showNotification);
    }

    /// <summary>
    /// Returns early when the manager is missing or the set is null or empty.
    /// </summary>
    void Unlock(HashSet<UnlockType> unlockTypes)
    {
        if (_progressionManager == null)
            return;

        if (unlockTypes == null || unlockTypes.Count <= 0)
            return;
        
        // None entries are dropped into a new set before the call, so a set holding only None
        // reaches UnlockUpgrades empty. Notifications are always requested here.
        HashSet<UnlockType> unlocks = unlockTypes.Where(unlock => unlock != UnlockType.None).ToHashSet();
        _progressionManager.UnlockUpgrades(unlockTypes: unlocks, showNotifications: true);
    }

    void Unlock(UnlockType unlockType)
    {
        if (_progressionManager == null)
            return;

        // None is rejected here and never passed to the manager.
        if (unlockType == UnlockType.None)
            return;

        _progressionManager.UnlockUpgrade(unlockType, showNotification: true);
    }

    /// <summary>
    /// Unlocks the customization machine alone with a notification, which has the same effect as
    /// Unlock(UnlockType.CustomizationMachine).
    /// </summary>
    void UnlockCustomizationMachine()
    {
        if (_progressionManager == null)
            return;

        _progressionManager.UnlockUpgrade(UnlockType.CustomizationMachine, showNotification: true);
    }

    /// <summary>
    /// Needs both managers and does nothing if either is missing. The reputation manager's
    /// ReputationLevelsCount is the value passed to UnlockProgressForReputation.
    /// </summary>
    void UnlockAllFromReputation()
    {
        if (_progressionManager == null)
            return;

        if (_reputationManager == null)
            return;

        _progressionManager.UnlockProgressForReputation(_reputationManager.ReputationLevelsCount);
    }
}
