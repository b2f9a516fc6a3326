/*
 * Turns high-level robot requests into NodeCommand trees built by CommandCreator and hands them to
 * the AIController's queue. Most builders follow one pattern: check preconditions, build the
 * command, let _aiController.CanActionBePerformed veto it, then call AddCommand. They report
 * success only when the command has at least one child node. Builders that take addToCommandQueue
 * can return an unqueued command, so composite actions can merge several commands' children into
 * one before queueing once. Callbacks passed to CommandCreator switch an item's colliders and RVO
 * obstacle off when it is picked up and on when it is put down.
 */
using Pathfinding.RVO;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using I2.Loc;
public class AIControllerActions
{
    /// <summary>
    /// Each dependency is assigned once in the constructor and never reassigned, so the null checks
    /// below only guard against a null argument given at construction.
    /// </summary>
    private AIController _aiController;
    private BehaviourController _behaviourController;
    private LocationsManager _locationsManager;
    private WarehouseManager _warehouseManager;
    private PlayerManager _playerManager;
    private AIUpgradeManager _aiUpgradeManager;
    private NotificationsSystem _notificationsSystem;

    public AIControllerActions(AIController aiController, BehaviourController behaviourController, LocationsManager locationsManager,
        WarehouseManager warehouseManager, PlayerManager playerManager, AIUpgradeManager aiUpgradeManager,
        NotificationsSystem notificationsSystem)
    {
        _aiController = aiController;
        _behaviourController = behaviourController;
        _locationsManager = locationsManager;
        _warehouseManager = warehouseManager;
        _playerManager = playerManager;
        _aiUpgradeManager = aiUpgradeManager;
        _notificationsSystem = notificationsSystem;
    }

    /// <summary>
    /// Builds a command that clears the robot's queued work. The result is true only if the command
    /// was accepted and holds at least one child node.
    /// </summary>
    public bool ClearAllActions()
    {
        if (_behaviourController == null)
            return false;

        NodeCommand newCommand = CommandCreator.ClearAllCommands();
        if (!_aiController.CanActionBePerformed(newCommand))
            return false;

        _aiController.AddCommand(newCommand);
        return newCommand != null && newCommand.Children.Count > 0;
    }

    /// <summary>
    /// The item must expose an ItemDataContainer. The lambda captures it so that the onItemPickedUp
    /// callback can switch off that item's colliders and obstacle.
    /// </summary>
    public bool PickUpItem(ServiceLocator itemServiceLocator)
    {
        if (_behaviourController == null)
            return false;
        if (itemServiceLocator == null)
            return false;

        if (!itemServiceLocator.TryGetServiceLocatorComponent(out ItemDataContainer itemDataContainer))
            return false;

        NodeCommand newCommand = CommandCreator.PickUpItem(
            itemServiceLocator,
            _aiController.CommandMovementSpeed,
            _aiController.MinItemInteractionDistance,
            _aiController.RotationSpeed,
            _aiController.MinAngleToFinishRotation,
            onItemPickedUp: () =>
            {
                ToggleCollidersAndObstacle(itemDataContainer, false);
            });

        if (!_aiController.CanActionBePerformed(newCommand))
            return false;

        _aiController.AddCommand(newCommand);
        return newCommand != null && newCommand.Children.Count > 0;
    }

    /// <summary>
    /// Both the item and the machine interaction distances and times are passed. Which pair applies
    /// is left to CommandCreator.UseItem.
    /// </summary>
    public bool UseItem(ServiceLocator itemServiceLocator)
    {
        if (_behaviourController == null)
            return false;
        if (itemServiceLocator == null)
            return false;

        NodeCommand newCommand = CommandCreator.UseItem(
            itemServiceLocator,
            _aiController.CommandMovementSpeed,
            _aiController.MinItemInteractionDistance,
            _aiController.MinMachineInteractionDistance,
            _aiController.InteractionTimeWithItem,
            _aiController.InteractionTimeWithMachine,
            _aiController.RotationSpeed,
            _aiController.MinAngleToFinishRotation);

        if (!_aiController.CanActionBePerformed(newCommand))
            return false;

        _aiController.AddCommand(newCommand);
        return newCommand != null && newCommand.Children.Count > 0;
    }

    /// <summary>
    /// Same as the non-generic overload, except that valueToPass is forwarded to
    /// CommandCreator.UseItem.
    /// </summary>
    public bool UseItem<T>(ServiceLocator itemServiceLocator, T valueToPass)
    {
        if (_behaviourController == null)
            return false;
        if (itemServiceLocator == null)
            return false;

        NodeCommand newCommand = CommandCreator.UseItem(
            itemServiceLocator,
            valueToPass,
            _aiController.CommandMovementSpeed,
            _aiController.MinItemInteractionDistance,
            _aiController.MinMachineInteractionDistance,
            _aiController.InteractionTimeWithItem,
            _aiController.InteractionTimeWithMachine,
            _aiController.RotationSpeed,
            _aiController.MinAngleToFinishRotation);

        if (!_aiController.CanActionBePerformed(newCommand))
            return false;

        _aiController.AddCommand(newCommand);
        return newCommand != null && newCommand.Children.Count > 0;
    }

    public void SetItemToUse(ServiceLocator itemServiceLocator)
    {
        if (_behaviourController == null)
            return;
        if (itemServiceLocator == null)
            return;
    }

    /// <summary>
    /// The out command is null if a precondition fails before building. Otherwise it holds the
    /// built command even when CanActionBePerformed rejects it. The drop point is given as a
    /// delegate, so GetDropPoint runs when CommandCreator calls it, not here. Colliders go off on
    /// pickup and back on at put-down. With addToCommandQueue false, the caller can merge or queue
    /// the command itself.
    /// </summary>
    public bool PickUpItemAndMoveToLocation(ItemDataContainer itemDataContainer, LocationType locationType, out NodeCommand command, bool addToCommandQueue = true)
    {
        command = null;

        if (itemDataContainer == null)
            return false;
        if (itemDataContainer.ItemData == null)
            return false;

        // The drop-point query receives the item's prefab GameObject, not a scene instance.
        GameObject item = itemDataContainer.ItemData.Prefab.gameObject;
        if (item == null)
            return false;

        command = CommandCreator.PickUpItemAndMoveToLocation(
            itemDataContainer,
            locationType,
            _aiController.CommandMovementSpeed,
            _aiController.MinItemInteractionDistance,
            _aiController.RotationSpeed,
            _aiController.MinAngleToFinishRotation,
            getTargetPosition: () => GetDropPoint(locationType, item),
            onItemPickedUp: () =>
            {
                ToggleCollidersAndObstacle(itemDataContainer, false);
            },
            onItemPutDown: () =>
            {
                ToggleCollidersAndObstacle(itemDataContainer, true);
            });

        if (!_aiController.CanActionBePerformed(command))
            return false;

        if (addToCommandQueue && command != null)
        {
            _aiController.AddCommand(command);
        }

        return command != null && command.Children.Count > 0;
    }

    /// <summary>
    /// Builds only the carry-and-put-down part, for an item already in the AI hand. That is why it
    /// has an onItemPutDown callback but no pickup callback. Composite builders use it to append a
    /// return trip to a larger command.
    /// </summary>
    private bool MoveHeldItemToLocation(ItemDataContainer itemDataContainer, LocationType locationType, out NodeCommand command, bool addToCommandQueue = true)
    {
        command = null;

        if (itemDataContainer == null)
            return false;
        if (_behaviourController == null)
            return false;
        if (itemDataContainer.ItemData == null)
            return false;

        GameObject item = itemDataContainer.ItemData.Prefab.gameObject;
        if (item == null)
            return false;

        command = CommandCreator.MoveHeldItemToLocation(
            itemDataContainer,
            locationType,
            _aiController.CommandMovementSpeed,
            _aiController.MinItemInteractionDistance,
            _aiController.RotationSpeed,
            _aiController.MinAngleToFinishRotation,
            getTargetPosition: () => GetDropPoint(locationType, item),
            onItemPutDown: () =>
            {
                ToggleCollidersAndObstacle(itemDataContainer, true);
            });

        if (!_aiController.CanActionBePerformed(command))
            return false;

        if (addToCommandQueue && command != null)
        {
            _aiController.AddCommand(command);
        }

        return command != null && command.Children.Count > 0;
    }

    /// <summary>
    /// The command is built unqueued by PickUpItemAndMoveToLocation, which has already run
    /// CanActionBePerformed on it. It is checked again here before this method decides whether to
    /// queue it.
    /// </summary>
    public bool TakeItemFromWarehouseAndMoveToLocation(ItemType itemType, LocationType locationType,
        bool addToCommandQueue = true)
    {
        if (!_warehouseManager.TryGetInventoryItem(itemType, out ItemDataContainer itemDataContainer))
            return false;
        if (itemDataContainer.ItemData == null)
            return false;
        if (itemDataContainer.ItemData.Prefab.gameObject == null)
            return false;

        if (!PickUpItemAndMoveToLocation(itemDataContainer, locationType, out var command, false))
            return false;

        if (!_aiController.CanActionBePerformed(command))
            return false;

        if (addToCommandQueue && command != null)
        {
            _aiController.AddCommand(command);
        }

        return command != null && command.Children.Count > 0;
    }

    /// <summary>
    /// Sends the robot to take a stored item and bring it to the player. The item's RVO obstacle is
    /// disabled up front, and the captured obstacle reference is re-enabled from conditionCheck
    /// once that check passes.
    /// </summary>
    public bool FetchItemFromWarehouse(ItemData itemData, bool fetchToPlayer = false)
    {
        if (_behaviourController == null)
            return false;

        Transform targetTransform = _playerManager.PlayerTransform;

        if (!_warehouseManager.TryGetInventoryItem(itemData, out ItemDataContainer itemDataContainer))
            return false;

        RVOSquareObstacle obstacle = null;
        if (itemDataContainer.MyServiceLocator.TryGetServiceLocatorComponent(out VisualItemService visualItemService))
        {
            if (visualItemService.TryGetComponent(out obstacle))
                obstacle.enabled = false;
        }

        // When fetchToPlayer is true the robot gets the player's Transform. Otherwise it gets a
        // delegate that reads PlayerPosition each time it is invoked.
        NodeCommand command = CommandCreator.FetchItemFromWarehouse(
            itemDataContainer,
            fetchToPlayer ? targetTransform : null,
            fetchToPlayer ? null : () => GetTargetPosition(_playerManager.PlayerPosition),
            _aiController.CommandMovementSpeed,
            _aiController.MinItemInteractionDistance,
            _aiController.MinPlayerInteractionDistance,
            _aiController.RotationSpeed,
            _aiController.MinAngleToFinishRotation,
            onItemPickedUp: () =>
            {
                ToggleCollidersAndObstacle(itemDataContainer, true);
            },
            onItemPutDown: () =>
            {
                ToggleCollidersAndObstacle(itemDataContainer, false);
            },
            GetTargetColliders(itemDataContainer),
            conditionCheck: () =>
            {
                if (_aiController == null) return false;
                if (_playerManager == null) return false;
                if (itemDataContainer == null) return false;

                bool isItemInInventory = _playerManager.IsItemInInventory(itemDataContainer.MyServiceLocator);
                Vector3 playerPos = _playerManager.PlayerPosition;
                float targetToPlayerDistance = Vector3.Distance(_aiController.Nougat.transform.position, playerPos);
                bool isTooFarFromPlayer = targetToPlayerDistance > 3.0f;
                bool isConditionTrue = isItemInInventory || isTooFarFromPlayer;

                if (isTooFarFromPlayer && itemDataContainer.MyServiceLocator.TryGetComponent(out Rigidbody rb))
                {
                    rb.isKinematic = false;
                    rb.useGravity = true;
                    rb.AddForce(Vector3.up * 3.0f, ForceMode.Impulse);
                }

                if (isConditionTrue && obstacle != null)
                    obstacle.enabled = true;

                if (isConditionTrue && _aiController.IsInTemporaryMaintenanceMode)
                    _aiController.IsInTemporaryMaintenanceMode = false;

                return isConditionTrue;
            });

        if (!_aiController.CanActionBePerformed(command))
            return false;

        _aiController.AddCommand(command);

        return command != null && command.Children.Count > 0;
    }

    /// <summary>
    /// Like FetchItemFromWarehouse, but for an item already in the scene, and the completion
    /// condition is supplied by the caller.
    /// </summary>
    public bool FetchItemToPlayer(ServiceLocator targetItem, Func<bool> conditionCheck)
    {
        if (targetItem == null)
            return false;
        if (_behaviourController == null)
            return false;
        if (_playerManager == null)
            return false;

        Transform targetTransform = _playerManager.PlayerTransform;
        if (!targetItem.TryGetServiceLocatorComponent(out ItemDataContainer itemDataContainer))
            return false;

        NodeCommand command = CommandCreator.FetchItemToPlayer(
            targetItem,
            targetTransform,
            _aiController.CommandMovementSpeed,
            _aiController.MinItemInteractionDistance,
            _aiController.MinPlayerInteractionDistance,
            _aiController.RotationSpeed,
            _aiController.MinAngleToFinishRotation,
            conditionCheck,
            onItemPickedUp: () =>
            {
                ToggleCollidersAndObstacle(itemDataContainer, false);
            },
            onItemPutDown: () =>
            {
                ToggleCollidersAndObstacle(itemDataContainer, true);
            },
            GetTargetColliders(itemDataContainer));

        if (!_aiController.CanActionBePerformed(command))
            return false;

        _aiController.AddCommand(command);

        return command != null && command.Children.Count > 0;
    }

    /// <summary>
    /// time, turnOnMaintenanceMode and conditionCheck are forwarded unchanged to
    /// CommandCreator.GoToPlayerAndWait.
    /// </summary>
    public bool GoToPlayerAndWait(float time = -1f, bool turnOnMaintenanceMode = false, Func<bool> conditionCheck = null)
    {
        if (_playerManager == null)
            return false;
        if (_playerManager.PlayerTransform == null)
            return false;

        Transform targetTransform = _playerManager.PlayerTransform;
        
        NodeCommand command = CommandCreator.GoToPlayerAndWait(
            targetTransform,
            _aiController.CommandMovementSpeed,
            _aiController.MinPlayerInteractionDistance,
            _aiController.RotationSpeed,
            _aiController.MinAngleToFinishRotation,
            time,
            turnOnMaintenanceMode,
            conditionCheck);

        if (!_aiController.CanActionBePerformed(command))
            return false;

        _aiController.AddCommand(command);

        return command != null && command.Children.Count > 0;
    }

    /// <summary>
    /// Takes an item type from the warehouse, uses it on itemToUseOn and, unless it is a
    /// one-time-use Ingredient, carries it back to the warehouse. For a reusable item,
    /// dropItemAfterUse is false, so it stays in hand and a warehouse move is appended. A
    /// one-time-use item is dropped after use and gets no return trip. Items without an Ingredient
    /// component count as reusable.
    /// </summary>
    public bool TakeItemFromWarehouseAndUseItOnItem<T>(ItemType itemToUse, ServiceLocator itemToUseOn, T valueToPass,
        bool addToCommandQueue = true) where T : IComparable<T>
    {
        if (itemToUse == ItemType.None)
            return false;
        if (_warehouseManager == null)
            return false;
        if (_behaviourController == null)
            return false;
        if (itemToUseOn == null)
            return false;

        if (!_warehouseManager.TryGetInventoryItem(itemToUse, out var itemDataContainer))
            return false;
        if (itemDataContainer.ItemData == null)
            return false;
        if (itemDataContainer.ItemData.Prefab.gameObject == null)
            return false;

        bool isItemOneTimeUse = false;
        if (itemDataContainer.MyServiceLocator.TryGetServiceLocatorComponent(out Ingredient ingredient))
        {
            isItemOneTimeUse = ingredient.IsOneTimeUse;
        }

        // The positional arguments set actionToPerform to null, addToCommandQueue to false and
        // dropItemAfterUse to isItemOneTimeUse. moveHeldItemToLocation is false so that the
        // warehouse trip added below is the only return trip.
        if (!PickUpItemAndUseItOnItem(itemDataContainer.MyServiceLocator, itemToUseOn, valueToPass, null, out var command, false, isItemOneTimeUse, moveHeldItemToLocation: false))
            return false;
        if (!isItemOneTimeUse)
        {
            if (!MoveHeldItemToLocation(itemDataContainer, LocationType.Warehouse, out var moveToWarehouseCommand, false))
                return false;

            // The return trip's nodes are appended to the use command, so the whole sequence is
            // checked and queued as one command.
            command.AddChildrenNodes(moveToWarehouseCommand.Children);
        }

        if (!_aiController.CanActionBePerformed(command))
            return false;

        if (addToCommandQueue && command != null)
        {
            _aiController.AddCommand(command);
        }

        return command != null && command.Children.Count > 0;
    }

    /// <summary>
    /// command starts as an empty NodeCommand, so the out value is non-null even when this returns
    /// false. Nodes are appended in this order: optional pickup, use-on-target, optional end
    /// callback, optional carry back to where the item was.
    /// </summary>
    public bool PickUpItemAndUseItOnItem<T>(ServiceLocator mainItem, ServiceLocator targetItem, T valueToPass,
        Type actionToPerform, out NodeCommand command, bool addToCommandQueue = true, bool dropItemAfterUse = true, bool useMaxAvailableValue = false, IAction action = null, bool pickUpItem = true, Action onEndCallback = null, 
        bool dropItemOnStart = true, bool moveHeldItemToLocation = true) where T : IComparable<T>
    {
        command = NodeCreator.NodeCommand();
        if (mainItem == null)
            return false;
        if (targetItem == null)
            return false;
        if (!mainItem.TryGetServiceLocatorComponent(out ItemDataContainer mainItemDataContainer))
            return false;

        // Pickup is added only when the hand is empty. If the hand already holds something, the
        // use step runs with whatever is held.
        if (_aiController.AIHand.IsHandEmpty && pickUpItem)
        {
            NodeCommand pickUpCommand = CommandCreator.PickUpItem(
                mainItem,
                _aiController.CommandMovementSpeed,
                _aiController.MinItemInteractionDistance,
                _aiController.RotationSpeed,
                _aiController.MinAngleToFinishRotation,
                onItemPickedUp: () =>
                {
                    ToggleCollidersAndObstacle(mainItemDataContainer, false);
                },
                dropItemOnStart: dropItemOnStart);

            // If pickup is required but yields no nodes, the whole action fails rather than
            // attempting the use step.
            if (pickUpCommand == null || pickUpCommand.Children == null || pickUpCommand.Children.Count <= 0)
                return false;

            command.AddChildrenNodes(pickUpCommand.Children);
        }

        NodeCommand useCommand = CommandCreator.UseHeldItemOnItem(
            targetItem,
            valueToPass,
            actionToPerform,
            _aiController.CommandMovementSpeed,
            _aiController.MinItemInteractionDistance,
            _aiController.MinMachineInteractionDistance,
            _aiController.InteractionTimeWithItem,
            _aiController.InteractionTimeWithMachine,
            _aiController.RotationSpeed,
            _aiController.MinAngleToFinishRotation,
            dropItemAfterUse,
            useMaxAvailableValue,
            action);

        command.AddChildrenNodes(useCommand.Children);

        if (onEndCallback != null)
            CommandCreator.AddOnEndCallback(ref command, onEndCallback);

        // Only an item kept in hand after use gets the trip back to its own location. The returned
        // bool is ignored, so a failed attach leaves the command without that trip.
        if (dropItemAfterUse == false && moveHeldItemToLocation == true && mainItemDataContainer != null)
            AttachMoveHeldItemToLocation(mainItem, mainItemDataContainer, ref command);
        
        if (!_aiController.CanActionBePerformed(command))
            return false;

        if (addToCommandQueue) 
            _aiController.AddCommand(command);

        return command != null && command.Children.Count > 0;
    }

    /// <summary>
    /// Builds only the use step, with no pickup and a null actionToPerform. valueToPass is a float
    /// here rather than a generic value.
    /// </summary>
    public bool UseControllableItem(ServiceLocator targetItem, float valueToPass, out NodeCommand command, bool addToCommandQueue = true)
    {
        command = NodeCreator.NodeCommand();

        NodeCommand useCommand = CommandCreator.UseHeldItemOnItem(
            targetItem,
            valueToPass,
            null,
            _aiController.CommandMovementSpeed,
            _aiController.MinItemInteractionDistance,
            _aiController.MinMachineInteractionDistance,
            _aiController.InteractionTimeWithItem,
            _aiController.InteractionTimeWithMachine,
            _aiController.RotationSpeed,
            _aiController.MinAngleToFinishRotation);

        command.AddChildrenNodes(useCommand.Children);
        if (!_aiController.CanActionBePerformed(command))
            return false;

        if (addToCommandQueue)
            _aiController.AddCommand(command);

        return command != null && command.Children.Count > 0;
    }

    /// <summary>
    /// Unlike most builders here, this command does not pass through CanActionBePerformed. It can
    /// return true even when addToCommandQueue is false and nothing was queued.
    /// </summary>
    public bool AcknowledgeUpgradeModuleUsage(AIFunctionType[] aiFunctionType, bool addToCommandQueue = true)
    {
        if (_aiUpgradeManager == null)
            return false;
        if (_playerManager == null)
            return false;
        if (_playerManager.PlayerTransform == null)
            return false;

        var command = CommandCreator.UpgradeModuleUsed(
            _playerManager.PlayerTransform,
            _aiController.RotationSpeed,
            _aiController.MinAngleToFinishRotation,
            aiFunctionType);

        if (addToCommandQueue)
            _aiController.AddCommand(command);

        return command != null && command.Children.Count > 0;
    }

    /// <summary>
    /// Only Energy changes state. Any other type except None returns true without effect. For
    /// example, amount 25 adds 25 to CurrentEnergy. If Communication is unlocked, a side
    /// notification is then sent with "25" and the energy percentage cast to int (67.8 becomes 67).
    /// </summary>
    public bool AcknowledgeConsumableUsage(AIConsumableType aiConsumableType, int amount)
    {
        if (aiConsumableType == AIConsumableType.None) return false;
        if (_aiController == null) return false;

        bool isFunctionCalled = _aiUpgradeManager != null && _aiUpgradeManager.IsFunctionUnlocked(AIFunctionType.Communication);

        if (aiConsumableType == AIConsumableType.Energy)
        {
            _aiController.CurrentEnergy.Value += (float)Convert.ChangeType(amount, typeof(float));

            if (isFunctionCalled)
            {
                var amountArg = new TranslationParameter(TranslationKeys.ValueKey, amount.ToString());
                // EnergyPercentage is read after the energy was added, so the notification shows
                // the new level.
                var percentArg = new TranslationParameter(TranslationKeys.Value2Key, (int)_aiController.EnergyPercentage);
                var translationArgs = new List<TranslationParameter>() { amountArg, percentArg };

                _notificationsSystem.SendSideNotification(
                    TranslationKeys.Translate(TranslationKeys.RobotEnergyCellConsumableUsed,
                        parameters: translationArgs.ToArray()), NotificationType.Information, _aiController.RobotNPCInfo);
            }

        }

        return true;
    }

    /// <summary>
    /// The 0.1 interaction distance makes the robot stop almost exactly on the docking station's
    /// call point. This command is queued without a CanActionBePerformed check.
    /// </summary>
    public bool CallRobotToDockingStation(bool addToCommandQueue = true)
    {
        if (_aiUpgradeManager == null)
            return false;

        var command = CommandCreator.CallRobotToPosition(
            _aiUpgradeManager.DockingStation.CallPoint,
            _aiUpgradeManager.DockingStation.RotationPoint,
            _aiController.RotationSpeed,
            _aiController.MinAngleToFinishRotation,
            _aiController.CommandMovementSpeed,
            minInteractionDistance: 0.1f);

        if (addToCommandQueue)
            _aiController.AddCommand(command);

        return command != null && command.Children.Count > 0;
    }

    /// <summary>
    /// The destination is the location containing the item's position at build time, which is
    /// before pickup, with Warehouse as the fallback. An item found outside every known location is
    /// therefore carried to the warehouse.
    /// </summary>
    private bool AttachMoveHeldItemToLocation(ServiceLocator mainItem, ItemDataContainer itemDataContainer, ref NodeCommand commandToModify)
    {
        LocationType locationType = LocationType.Warehouse;
        if (_locationsManager.TryGetLocationOfObject(mainItem.transform.position, out LocationType newLocationType))
        {
            locationType = newLocationType;
        }

        if (!MoveHeldItemToLocation(itemDataContainer, locationType, out var moveCommand, false))
            return false;

        commandToModify.AddChildrenNodes(moveCommand.Children);
        return moveCommand != null && moveCommand.Children.Count > 0;
    }

    /// <summary>
    /// The order matters for listeners. OnMaintenanceModeChanged fires after maintenance mode is
    /// cleared but while IsInDockingStation is still true. Only after that are the docking flag and
    /// the command queue cleared, and any pending create-command actions processed.
    /// </summary>
    public void ReleaseRobotFromDockingStation()
    {
        if (_aiController == null)
            return;

        _aiController.IsInMaintenanceMode = false;
        _aiController.OnMaintenanceModeChanged?.Invoke(_aiController.IsInMaintenanceMode, _aiController.IsInDockingStation);
        _aiController.IsInDockingStation = false;
        _aiController.ClearAllCommands();

        if (_aiController.ShouldProcessQueue)
            _aiController.ProcessCreateCommandActionsQueue();
    }

    /// <summary>
    /// Returns null when the container or its VisualItemService is missing. Otherwise it returns
    /// only the child colliders enabled at call time.
    /// </summary>
    private static List<Collider> GetTargetColliders(ItemDataContainer itemDataContainer)
    {
        if (itemDataContainer == null)
            return null;

        if (!itemDataContainer.MyServiceLocator.TryGetServiceLocatorComponent(out VisualItemService visualItemService))
            return null;

        return visualItemService.GetComponentsInChildren<Collider>().Where(collider => collider.enabled).ToList();
    }

    /// <summary>
    /// Does nothing if the container or its VisualItemService is missing, so callbacks can call it
    /// unconditionally.
    /// </summary>
    private static void ToggleCollidersAndObstacle(ItemDataContainer itemDataContainer, bool state)
    {
        if (itemDataContainer == null)
            return;

        if (!itemDataContainer.MyServiceLocator.TryGetServiceLocatorComponent(out VisualItemService visualItemService))
            return;

        // When disabling, only colliders that are currently enabled are toggled. When enabling,
        // every collider is turned back on so a dropped item is solid again.
        List<Collider> colliders = visualItemService.GetComponentsInChildren<Collider>().Where(collider => state || collider.enabled).ToList();
        if (colliders != null && colliders.Count > 0)
        {
            foreach (Collider collider in colliders)
            {
                collider.enabled = state;
            }
        }

        // The RVO obstacle is looked up on the VisualItemService's own GameObject and follows the
        // same state as the colliders.
        if (visualItemService.TryGetComponent(out RVOSquareObstacle obstacle))
            obstacle.enabled = state;
    }

    /// <summary>
    /// Returns null when LocationsManager finds no drop point. Otherwise it returns the out value,
    /// which is itself nullable.
    /// </summary>
    private Vector3? GetDropPoint(LocationType locationType, GameObject item)
    {
        if (!_locationsManager.TryGetDropPointPositionForLocationType(locationType, item, out Vector3? colliderPoint))
            return null;

        return colliderPoint;
    }

    /// <summary>
    /// Only lifts a position into Vector3? so it fits the target-position delegate signature.
    /// </summary>
    private static Vector3? GetTargetPosition(Vector3 position)
    {
        return position;
    }
}
