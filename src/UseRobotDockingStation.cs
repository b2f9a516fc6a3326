/// <summary>
/// Docking-station action for the robot, always available. It needs an AIController and an
/// AIUpgradeManager on the player's locator, plus an assigned docking station. A robot in
/// maintenance mode is released. If Movement is not unlocked, the robot is not called; instead
/// maintenance mode turns on only when the robot already stands within 0.5 units, for example 0.3
/// away, and OnMaintenanceModeChanged fires only when the mode actually flips. Otherwise a command
/// is queued that calls the robot to the station. The base Perform runs after whichever branch is
/// taken.
/// </summary>
public class UseRobotDockingStation : BaseAction
{
    public override bool Available(ServiceLocator playerServiceLocator, ServiceLocator interactionItem, ServiceLocator caller)
    {
        return true;
    }

    public override void Perform(ServiceLocator playerServiceLocator, ServiceLocator itemInInteractionServiceLocator, ServiceLocator itemInHand)
    {
        if (!playerServiceLocator.TryGetServiceLocatorComponent(out AIController aiController)) return;
        if (!playerServiceLocator.TryGetServiceLocatorComponent(out AIUpgradeManager aiUpgradeManager)) return;

        if (aiUpgradeManager.DockingStation == null) return;

        if (aiController.IsInMaintenanceMode)
        {
            aiController.Actions.ReleaseRobotFromDockingStation();
        }
        else if (!aiUpgradeManager.IsFunctionUnlocked(AIFunctionType.Movement))
        {
            var oldIsInMantenanceMode = aiController.IsInMaintenanceMode;
            aiController.IsInMaintenanceMode = aiUpgradeManager.DockingStation != null
                                               && UnityEngine.Vector3.Distance(aiUpgradeManager.DockingStation.transform.position,
                                                aiController.RichAI.transform.position) < .5f;

            if (aiController.IsInMaintenanceMode != oldIsInMantenanceMode)
            {
                aiController.OnMaintenanceModeChanged?.Invoke(aiController.IsInMaintenanceMode,
                    true);
            }
        }
        else
        {
            aiController.AddCreateCommandAction(() => aiController.Actions
                .CallRobotToDockingStation());
        }

        base.Perform(playerServiceLocator, itemInInteractionServiceLocator, itemInHand);
    }
}
