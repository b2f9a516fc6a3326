/*
 * Static builders that turn player orders into NodeCommand sequences of behaviour nodes made by
 * NodeCreator. Each builder starts an empty command and appends child nodes in the order they are
 * to run: travel and rotation, additional operations, the item task, waits and translated debug
 * messages. Composite orders reuse simpler ones: the pick-up and move-to builders are built as
 * separate commands and their children are copied into the new one. Required arguments that are
 * null throw ArgumentNullException. A null return means the command could not be built, for
 * example because a needed component is missing or the location is None.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using I2.Loc;
using UnityEngine;

/// <summary>
///     Class responsible for creating commands given by the player.
/// </summary>
public static class CommandCreator
{
    /// <summary>
    /// Chains a full pick-up with MoveHeldItemToLocation. It returns null when locationType is
    /// None, getTargetPosition is null, or the pick-up cannot be built. Since
    /// MoveHeldItemToLocation fails only on those same two checks, which have already passed, the
    /// move-to part always contributes nodes.
    /// </summary>
    public static NodeCommand PickUpItemAndMoveToLocation(ItemDataContainer itemDataContainer,
        LocationType locationType,
        float maxSpeed, float minItemInteractionDistance, float rotationSpeed, float minAngleToFinishRotation,
        Func<Vector3?> getTargetPosition, Action onItemPickedUp = null, Action onItemPutDown = null)
    {
        AssertNotNull(itemDataContainer, nameof(itemDataContainer));

        if (locationType == LocationType.None)
        {
            return null;
        }

        if (getTargetPosition == null)
        {
            return null;
        }

        string itemName = itemDataContainer.ItemData.GetItemName();
        TranslationParameter item = new TranslationParameter(TranslationKeys.ItemKey, itemName);
        TranslationParameter location =
            new TranslationParameter(TranslationKeys.LocationKey,
                TranslationKeys.GetTranslation(TranslationKeys.LocationsPrefix, locationType.ToString()));
        List<TranslationParameter> parameters = new List<TranslationParameter> { item, location };

        NodeCommand command = NodeCreator.NodeCommand();

        // A failed pick-up abandons the whole command, so no half-built order that carries nothing
        // is returned.
        if (!AttachPickUpItemNodes(ref command, itemDataContainer.MyServiceLocator, maxSpeed, minItemInteractionDistance,
                rotationSpeed, minAngleToFinishRotation, onItemPickedUp))
        {
            return null;
        }

        NodeCommand moveTo = MoveHeldItemToLocation(itemDataContainer, locationType, maxSpeed,
            minItemInteractionDistance,
            rotationSpeed, minAngleToFinishRotation, getTargetPosition, onItemPutDown);
        // Copies the children of moveTo after the pick-up nodes; the moveTo command object itself
        // is not nested.
        AttachNodes(ref command, moveTo);

        return command;
    }

    /// <summary>
    /// Checks run in order: a null callback returns the command unchanged, even when it is null;
    /// otherwise a null command gives null. The callback task is added last, after every node
    /// already attached.
    /// </summary>
    public static NodeCommand AddOnEndCallback(ref NodeCommand command, Action callback)
    {
        if (callback == null)
        {
            return command;
        }

        if (command == null)
        {
            return null;
        }

        AttachNode(ref command, NodeCreator.TaskCallback(callback));
        return command;
    }

    /// <summary>
    /// Builds travel and rotation toward the target, then the put-down bracketed by End/Before and
    /// End/After additional operations on the item, then a debug line naming the item and the
    /// location. The location text is looked up from LocationsPrefix and the enum member's name.
    /// </summary>
    public static NodeCommand MoveHeldItemToLocation(ItemDataContainer itemDataContainer, LocationType locationType,
        float maxSpeed, float minItemInteractionDistance, float rotationSpeed, float minAngleToFinishRotation,
        Func<Vector3?> getTargetPosition, Action onItemPutDown = null)
    {
        AssertNotNull(itemDataContainer, nameof(itemDataContainer));

        if (locationType == LocationType.None)
        {
            return null;
        }

        if (getTargetPosition == null)
        {
            return null;
        }

        string itemName = itemDataContainer.ItemData.GetItemName();
        TranslationParameter item = new TranslationParameter(TranslationKeys.ItemKey, itemName);
        TranslationParameter location =
            new TranslationParameter(TranslationKeys.LocationKey,
                TranslationKeys.GetTranslation(TranslationKeys.LocationsPrefix, locationType.ToString()));
        List<TranslationParameter> parameters = new List<TranslationParameter> { item, location };

        NodeCommand command = NodeCreator.NodeCommand();
        // When getTargetPosition is null nothing is attached here. That cannot happen at this
        // point because of the guard above.
        AttachGoToAndRotateTowardsNodes(ref command, maxSpeed, minItemInteractionDistance,
            rotationSpeed, minAngleToFinishRotation, getTargetPosition);

        AttachNodes(ref command, NodeCreator.TaskPerformAdditionalOperations(itemDataContainer.MyServiceLocator,
            ExecutionTiming.End, ExecutionTiming.Before), NodeCreator.TaskPutDown(getTargetPosition, onItemPutDown),
            NodeCreator.TaskPerformAdditionalOperations(itemDataContainer.MyServiceLocator, ExecutionTiming.End,
                ExecutionTiming.After),
            NodeCreator.TaskDebug(TranslationKeys.Translate(TranslationKeys.RobotDroppedItemToLocation, parameters.ToArray())));
        return command;
    }

    /// <summary>
    /// Picks the item up, walks to the player using minInteractionDistance rather than the item
    /// distance, turns to face them, and presents the item. Presenting uses a duration of -1 and
    /// the caller's conditionCheck, which must not be null.
    /// </summary>
    public static NodeCommand FetchItemToPlayer(ServiceLocator targetItem, Transform playerTransform, float maxSpeed,
        float minItemInteractionDistance, float minInteractionDistance, float rotationSpeed,
        float minAngleToFinishRotation, Func<bool> conditionCheck, Action onItemPickedUp, Action onItemPutDown,
        List<Collider> collidersToEnable)
    {
        AssertNotNull(targetItem, nameof(targetItem));
        AssertNotNull(playerTransform, nameof(playerTransform));
        AssertNotNull(conditionCheck, nameof(conditionCheck));

        if (!targetItem.TryGetServiceLocatorComponent(out ItemDataContainer itemDataContainer, false, true))
        {
            return null;
        }

        string itemName = itemDataContainer.ItemData.GetItemName();
        TranslationParameter item = new TranslationParameter(TranslationKeys.ItemKey, itemName);

        NodeCommand command = NodeCreator.NodeCommand();
        if (!AttachPickUpItemNodes(ref command, targetItem, maxSpeed, minItemInteractionDistance, rotationSpeed,
                minAngleToFinishRotation, onItemPickedUp))
        {
            return null;
        }

        AttachNodes(ref command,
            NodeCreator.TaskGoTo(playerTransform, maxSpeed, minInteractionDistance),
            NodeCreator.TaskRotateTowards(() => GetTargetPosition(playerTransform.position),
                rotationSpeed, minAngleToFinishRotation, true),
            NodeCreator.TaskDebug(TranslationKeys.Translate(TranslationKeys.RobotBroughtItem, item)),
            NodeCreator.TaskPresentItem(-1f, onItemPutDown, collidersToEnable, false, conditionCheck)
        );

        return command;
    }

    public static NodeCommand FetchItemFromWarehouse(ItemDataContainer itemDataContainer, Transform playerTransform,
        Func<Vector3?> getTargetPosition, float maxSpeed, float minItemInteractionDistance,
        float minPlayerInteractionDistance, float rotationSpeed, float minAngleToFinishRotation,
        Action onItemPickedUp, Action onItemPutDown, List<Collider> targetColliders, Func<bool> conditionCheck = null)
    {
        AssertNotNull(itemDataContainer, nameof(itemDataContainer));

        // A getTargetPosition function wins over the transform. Presenting to the player happens
        // only when a transform is given and no position function is.
        bool hasTargetTransform = playerTransform != null && getTargetPosition == null;

        string itemName = itemDataContainer.ItemData.GetItemName();
        TranslationParameter item = new TranslationParameter(TranslationKeys.ItemKey, itemName);

        NodeCommand command = NodeCreator.NodeCommand();
        if (!AttachPickUpItemNodes(ref command, itemDataContainer.MyServiceLocator, maxSpeed,
                minItemInteractionDistance, rotationSpeed,
                minAngleToFinishRotation, onItemPickedUp))
        {
            return null;
        }

        // The transform route uses the player interaction distance, while the position-function
        // route uses the item distance.
        AttachNode(ref command, hasTargetTransform
            ? NodeCreator.TaskGoTo(playerTransform, maxSpeed, minPlayerInteractionDistance)
            : NodeCreator.TaskGoTo(getTargetPosition, maxSpeed, minItemInteractionDistance)
        );

        AttachNodes(ref command,
            NodeCreator.TaskRotateTowards(() => playerTransform != null
                    ? GetTargetPosition(playerTransform.position)
                    : getTargetPosition?.Invoke(),
                rotationSpeed, minAngleToFinishRotation, true),
            NodeCreator.TaskDebug(TranslationKeys.Translate(TranslationKeys.RobotBroughtItem, item)),
            NodeCreator.TaskDebug(TranslationKeys.Translate(TranslationKeys.RobotDroppedItem, item)));

        // The transform route presents the item; the other route puts it down at the target
        // position, between End/Before and End/After additional operations.
        if (hasTargetTransform)
        {
            AttachNode(ref command,
                NodeCreator.TaskPresentItem(-1f, onItemPutDown, targetColliders, false, conditionCheck));
        }
        else
        {
            AttachNodes(ref command,
                NodeCreator.TaskPerformAdditionalOperations(itemDataContainer.MyServiceLocator, ExecutionTiming.End,
                    ExecutionTiming.Before),
                NodeCreator.TaskPutDown(getTargetPosition, onItemPutDown),
                NodeCreator.TaskPerformAdditionalOperations(itemDataContainer.MyServiceLocator, ExecutionTiming.End,
                    ExecutionTiming.After));
        }

        return command;
    }

    public static NodeCommand GoToPlayerAndWait(Transform playerTransform, float maxSpeed, float minInteractionDistance,
        float rotationSpeed, float minAngleToFinishRotation, float waitTime = -1f, bool turnOnMaintenanceMode = false,
        Func<bool> conditionCheck = null)
    {
        AssertNotNull(playerTransform, nameof(playerTransform));

        NodeCommand command = NodeCreator.NodeCommand();
        // Unlike the other builders here, this one marks Movement as a required AI function on the
        // command.
        command.RequiredFunctions.Add(AIFunctionType.Movement);

        AttachNodes(ref command,
            NodeCreator.TaskGoTo(playerTransform, maxSpeed, minInteractionDistance),
            NodeCreator.TaskRotateTowards(() => GetTargetPosition(playerTransform.position), rotationSpeed,
                minAngleToFinishRotation, true),
            NodeCreator.TaskWait(waitTime, turnOnMaintenanceMode, conditionCheck));

        return command;
    }

    public static NodeCommand PickUpItem(ServiceLocator itemServiceLocator, float maxSpeed,
        float minItemInteractionDistance, float rotationSpeed, float minAngleToFinishRotation, Action onItemPickedUp,
        bool dropItemOnStart = true)
    {
        AssertNotNull(itemServiceLocator, nameof(itemServiceLocator));

        // Only these two failure reasons are tolerated before the command is built. For example,
        // {IsMoving} leaves nothing after Except and the build continues, while {IsMoving, any
        // other} returns null.
        HashSet<FailureReason> reasonsToIgnore = new HashSet<FailureReason>
            { FailureReason.IncorrectRotation, FailureReason.IsMoving };

        // Uses TryGetComponent rather than the service-locator lookup, so an item with no
        // IInteractable skips the pre-check entirely.
        if (itemServiceLocator.TryGetComponent(out IInteractable interactable) &&
            !interactable.CanBeInteractedWith(out HashSet<FailureReason> reasons, itemServiceLocator, null, null))
        {
            if (reasons.Except(reasonsToIgnore).Any())
            {
                return null;
            }
        }

        if (!itemServiceLocator.TryGetServiceLocatorComponent(out ItemDataContainer itemDataContainer, false, true))
        {
            return null;
        }

        string itemName = itemDataContainer.ItemData.GetItemName();
        Transform targetTransform = itemDataContainer.transform;
        TranslationParameter item = new TranslationParameter(TranslationKeys.ItemKey, itemName);

        NodeCommand command = NodeCreator.NodeCommand();

        // When set, the drop step comes first and is bracketed by Start/Before and Start/After
        // additional operations on the target item.
        if (dropItemOnStart)
        {
            AttachNodes(ref command, NodeCreator.TaskPerformAdditionalOperations(itemServiceLocator,
                    ExecutionTiming.Start, ExecutionTiming.Before),
                NodeCreator.TaskDrop(), NodeCreator.TaskPerformAdditionalOperations(itemServiceLocator,
                    ExecutionTiming.Start, ExecutionTiming.After));
        }

        AttachGoToAndRotateTowardsNodes(ref command, maxSpeed, minItemInteractionDistance,
            rotationSpeed, minAngleToFinishRotation, () => GetTargetPosition(targetTransform.position));

        // A one-second wait sits on each side of the pick-up, followed by a carrying message.
        AttachNodes(ref command, NodeCreator.TaskDebug(TranslationKeys.Translate(TranslationKeys.RobotPickUpItem, item)),
            NodeCreator.TaskWait(1f), NodeCreator.TaskPickUp(itemServiceLocator, onItemPickedUp),
            NodeCreator.TaskWait(1f), NodeCreator.TaskDebug(
                TranslationKeys.Translate(TranslationKeys.RobotCarryingItem, item)));

        return command;
    }

    public static NodeCommand UseItem(ServiceLocator itemServiceLocator, float maxSpeed,
        float minItemInteractionDistance, float minMachineInteractionDistance, float interactionTimeWithItem,
        float interactionTimeWithMachine, float rotationSpeed, float minAngleToFinishRotation)
    {
        AssertNotNull(itemServiceLocator, nameof(itemServiceLocator));

        if (!itemServiceLocator.TryGetServiceLocatorComponent(out ItemDataContainer itemDataContainer, false, true))
        {
            return null;
        }

        // Machine detection picks the distance and timing pair. For example, a machine uses
        // minMachineInteractionDistance and interactionTimeWithMachine; any other item uses the
        // item values.
        bool isMachine = itemDataContainer.MyServiceLocator.TryGetServiceLocatorComponent(out Machine machine, true, true);

        float minInteractionDistance =
            isMachine ? minMachineInteractionDistance : minItemInteractionDistance;
        float interactionTime = isMachine ? interactionTimeWithMachine : interactionTimeWithItem;
        string itemName = itemDataContainer.ItemData.GetItemName();
        Transform targetTransform = itemDataContainer.transform;

        NodeCommand command = NodeCreator.NodeCommand();

        TranslationParameter item = new TranslationParameter(TranslationKeys.ItemKey, itemName);

        // For non-machines the drop happens before travelling. For machines it happens after the
        // interaction. In both cases the additional operations are given a null locator.
        if (!isMachine)
        {
            AttachNodes(ref command, NodeCreator.TaskPerformAdditionalOperations(null,
                    ExecutionTiming.Start, ExecutionTiming.Before),
                NodeCreator.TaskDrop(), NodeCreator.TaskPerformAdditionalOperations(null,
                    ExecutionTiming.Start, ExecutionTiming.After));
        }

        AttachGoToAndRotateTowardsNodes(ref command, maxSpeed, minInteractionDistance, rotationSpeed,
            minAngleToFinishRotation, () => GetTargetPosition(targetTransform.position));

        AttachNodes(ref command,
            NodeCreator.TaskDebug(TranslationKeys.Translate(TranslationKeys.RobotUseItem, item)),
            NodeCreator.TaskInteractWith(itemDataContainer,
                InteractionType.PrimaryInteraction), NodeCreator.TaskWait(interactionTime));

        if (isMachine)
        {
            AttachNodes(ref command, NodeCreator.TaskPerformAdditionalOperations(null, ExecutionTiming.End,
                    ExecutionTiming.Before), NodeCreator.TaskDrop(),
                NodeCreator.TaskPerformAdditionalOperations(null, ExecutionTiming.End, ExecutionTiming.After));
        }

        return command;
    }

    /// <summary>
    /// Travels to the target, then runs: debug, End/Before operations (passing action), the full
    /// wait, the item-on-item use, half a wait, End/After operations, and half a wait. For example,
    /// interactionTime 2 gives waits of 2, 1 and 1 seconds. Nothing is dropped at the start, unlike
    /// UseItem.
    /// </summary>
    public static NodeCommand UseHeldItemOnItem<T>(ServiceLocator itemServiceLocator, T valueToPass,
        Type actionToPerform, float maxSpeed,
        float minItemInteractionDistance, float minMachineInteractionDistance, float interactionTimeWithItem,
        float interactionTimeWithMachine, float rotationSpeed, float minAngleToFinishRotation,
        bool dropItemAfterUse = true, bool
            useMaxAvailableValue = false, IAction action = null) where T : IComparable<T>
    {
        AssertNotNull(itemServiceLocator, nameof(itemServiceLocator));

        if (!itemServiceLocator.TryGetServiceLocatorComponent(out ItemDataContainer itemDataContainer, false, true))
        {
            return null;
        }

        bool isMachine = itemDataContainer.MyServiceLocator.TryGetServiceLocatorComponent(out Machine machine, true, true);

        float minInteractionDistance =
            isMachine ? minMachineInteractionDistance : minItemInteractionDistance;
        float interactionTime = isMachine ? interactionTimeWithMachine : interactionTimeWithItem;
        string itemName = itemDataContainer.ItemData.GetItemName();
        Transform targetTransform = itemDataContainer.transform;

        NodeCommand command = NodeCreator.NodeCommand();

        TranslationParameter item = new TranslationParameter(TranslationKeys.ItemKey, itemName);

        AttachGoToAndRotateTowardsNodes(ref command, maxSpeed, minInteractionDistance, rotationSpeed,
            minAngleToFinishRotation, () => GetTargetPosition(targetTransform.position));

        AttachNodes(ref command,
            NodeCreator.TaskDebug(TranslationKeys.Translate(TranslationKeys.RobotUseItem, item)),
            NodeCreator.TaskPerformAdditionalOperations(itemServiceLocator, ExecutionTiming.End,
                ExecutionTiming.Before, action),
            NodeCreator.TaskWait(interactionTime),
            NodeCreator.TaskUseItemOnItem(itemDataContainer, valueToPass, actionToPerform,
                InteractionType.PrimaryInteraction),
            NodeCreator.TaskWait(interactionTime * 0.5f),
            NodeCreator.TaskPerformAdditionalOperations(itemServiceLocator,
                ExecutionTiming.End, ExecutionTiming.After, action),
            NodeCreator.TaskWait(interactionTime * 0.5f));

        // The optional drop at the end uses additional operations with a null locator, not the
        // item's.
        if (dropItemAfterUse)
        {
            AttachNodes(ref command, NodeCreator.TaskPerformAdditionalOperations(null, ExecutionTiming.End,
                    ExecutionTiming.Before), NodeCreator.TaskDrop(),
                NodeCreator.TaskPerformAdditionalOperations(null, ExecutionTiming.End, ExecutionTiming.After));
        }

        return command;
    }

    public static NodeCommand ClearAllCommands()
    {
        // Builds four nodes: a one-second wait, clearing commands with the flag false, a drop, and
        // another one-second wait.
        NodeCommand command = NodeCreator.NodeCommand();

        AttachNode(ref command, NodeCreator.TaskWait(1f));
        AttachNode(ref command, NodeCreator.TaskClearCommands(false));
        AttachNode(ref command, NodeCreator.TaskDrop());
        AttachNode(ref command, NodeCreator.TaskWait(1f));

        return command;
    }

    public static NodeCommand UseItem<T>(ServiceLocator itemServiceLocator, T valueToPass, float maxSpeed,
        float minItemInteractionDistance, float minMachineInteractionDistance,
        float interactionTimeWithItem, float interactionTimeWithMachine, float rotationSpeed,
        float minAngleToFinishRotation)
    {
        AssertNotNull(itemServiceLocator, nameof(itemServiceLocator));

        // Both an IUsableByAI<T> for the value's type and an ItemDataContainer must be found, or
        // null is returned.
        if (!itemServiceLocator.TryGetServiceLocatorComponent(out IUsableByAI<T> usableByAI, false, true))
        {
            return null;
        }

        if (!itemServiceLocator.TryGetServiceLocatorComponent(out ItemDataContainer itemDataContainer, false, true))
        {
            return null;
        }

        // Here the machine lookup runs on the passed locator itself, whereas the other builders
        // use the container's own locator.
        bool isMachine = itemServiceLocator.TryGetServiceLocatorComponent(out Machine machine, true, true);

        float minInteractionDistance =
            isMachine ? minMachineInteractionDistance : minItemInteractionDistance;
        float interactionTime = isMachine ? interactionTimeWithMachine : interactionTimeWithItem;
        string itemName = itemDataContainer.ItemData.GetItemName();
        Transform targetTransform = itemDataContainer.transform;

        NodeCommand command = NodeCreator.NodeCommand();

        TranslationParameter item = new TranslationParameter(TranslationKeys.ItemKey, itemName);

        if (!isMachine)
        {
            AttachNodes(ref command, NodeCreator.TaskPerformAdditionalOperations(itemServiceLocator,
                    ExecutionTiming.Start, ExecutionTiming.Before),
                NodeCreator.TaskDrop(), NodeCreator.TaskPerformAdditionalOperations(itemServiceLocator,
                    ExecutionTiming.Start, ExecutionTiming.After));
        }

        AttachGoToAndRotateTowardsNodes(ref command, maxSpeed, minInteractionDistance, rotationSpeed,
            minAngleToFinishRotation, () => GetTargetPosition(targetTransform.position));

        AttachNodes(ref command,
            NodeCreator.TaskDebug(TranslationKeys.Translate(TranslationKeys.RobotUseItem, item)),
            NodeCreator.TaskPerformAdditionalOperations(itemServiceLocator, ExecutionTiming.End,
                ExecutionTiming.Before),
            NodeCreator.TaskWait(interactionTime),
            NodeCreator.TaskUseItem(valueToPass, usableByAI), NodeCreator.TaskWait(interactionTime * 0.5f),
            NodeCreator.TaskPerformAdditionalOperations(itemServiceLocator,
                ExecutionTiming.End, ExecutionTiming.After), NodeCreator.TaskWait(interactionTime * 0.5f));

        return command;
    }

    public static NodeCommand UpgradeModuleUsed(Transform target, float rotationSpeed, float minAngleToFinishRotation,
        AIFunctionType[] functionTypes)
    {
        NodeCommand command = NodeCreator.NodeCommand();

        // Each function type appends four nodes: wait 1 s, rotate toward target (last flag false),
        // its message, wait 2 s. Two types give 8 nodes and 6 s of waiting; an empty array gives
        // an empty command.
        foreach (AIFunctionType functionType in functionTypes)
        {
            LocalizedString translation;

            switch (functionType)
            {
                case AIFunctionType.Communication:
                {
                    translation = TranslationKeys.RobotCommunicationUpgradeModuleUsed;
                    break;
                }
                case AIFunctionType.Movement:
                {
                    translation = TranslationKeys.RobotMovementUpgradeModuleUsed;
                    break;
                }
                case AIFunctionType.Battery:
                {
                    translation = TranslationKeys.RobotBatteryUpgradeModuleUsed;
                    break;
                }
                case AIFunctionType.ItemInteraction:
                {
                    translation = TranslationKeys.RobotItemInteractionUpgradeModuleUsed;
                    break;
                }
                case AIFunctionType.MachineInteraction:
                {
                    translation = TranslationKeys.RobotMachineInteractionUpgradeModuleUsed;
                    break;
                }
                default:
                    // An unlisted type throws while the command is still being built, so the nodes
                    // already attached for earlier types are discarded with it.
                    throw new ArgumentOutOfRangeException(nameof(functionType), functionType, null);
            }

            AttachNodes(ref command,
                NodeCreator.TaskWait(1f),
                NodeCreator.TaskRotateTowards(() => GetTargetPosition(target.position), rotationSpeed,
                    minAngleToFinishRotation, false),
                NodeCreator.TaskDebug(TranslationKeys.Translate(translation)),
                NodeCreator.TaskWait(2f));
        }

        return command;
    }

    /// <summary>
    /// Moves to one transform but turns toward a second one, then switches on maintenance mode with
    /// both flags true. Neither transform is null-checked.
    /// </summary>
    public static NodeCommand CallRobotToPosition(Transform targetTransform, Transform targetRotation,
        float rotationSpeed, float minAngleToFinishRotation, float maxSpeed, float minInteractionDistance)
    {
        NodeCommand command = NodeCreator.NodeCommand();
        AttachNodes(ref command,
            NodeCreator.TaskGoTo(targetTransform, maxSpeed, minInteractionDistance),
            NodeCreator.TaskRotateTowards(() => GetTargetPosition(targetRotation.position),
                rotationSpeed, minAngleToFinishRotation, true),
            NodeCreator.TaskMaintenanceMode(true, true));
        return command;
    }

    private static void AssertNotNull(object value, string paramName)
    {
        if (value != null)
        {
            return;
        }

        // Throws with the caller's parameter name, so the builders fail before any node is
        // created.
        throw new ArgumentNullException(paramName, "It must not be null");
    }

    private static void AttachNode(ref NodeCommand command, BehaviourNode node)
    {
        // A null node is skipped here. The params overload below passes every entry to
        // AttachChildNode, including any null one.
        if (node == null)
        {
            return;
        }

        command.AttachChildNode(node);
    }

    private static void AttachNodes(ref NodeCommand command, NodeCommand nodeCommandToAttach)
    {
        if (nodeCommandToAttach == null)
        {
            return;
        }

        if (nodeCommandToAttach.Children == null || nodeCommandToAttach.Children.Count <= 0)
        {
            return;
        }

        // Copies the children into an array first. The source command is never attached itself;
        // its nodes are re-added one by one in their existing order.
        AttachNodes(ref command, nodeCommandToAttach.Children.ToArray());
    }

    private static void AttachNodes(ref NodeCommand command, params BehaviourNode[] nodes)
    {
        if (nodes == null || nodes.Length <= 0)
        {
            return;
        }

        foreach (BehaviourNode node in nodes)
        {
            command.AttachChildNode(node);
        }
    }

    private static void AttachGoToAndRotateTowardsNodes(ref NodeCommand command, float maxSpeed,
        float interactionDistance,
        float rotationSpeed, float minAngleToFinishRotation, Func<Vector3?> getTargetPosition)
    {
        // A null position function attaches nothing, silently. Otherwise the same function drives
        // both travel and rotation.
        if (getTargetPosition == null)
        {
            return;
        }

        AttachNodes(ref command, NodeCreator.TaskGoTo(getTargetPosition, maxSpeed, interactionDistance),
            NodeCreator.TaskRotateTowards(getTargetPosition, rotationSpeed, minAngleToFinishRotation, true));
    }

    private static bool AttachPickUpItemNodes(ref NodeCommand command, ServiceLocator itemServiceLocator,
        float maxSpeed, float minItemInteractionDistance, float rotationSpeed, float minAngleToFinishRotation,
        Action onItemPickedUp)
    {
        // Builds a full pick-up command and copies its children in. It returns false when
        // PickUpItem gave null or an empty command, so callers can abort.
        NodeCommand pickUpItem = PickUpItem(itemServiceLocator, maxSpeed, minItemInteractionDistance, rotationSpeed,
            minAngleToFinishRotation, onItemPickedUp);

        if (pickUpItem == null)
        {
            return false;
        }

        if (pickUpItem.Children == null || pickUpItem.Children.Count <= 0)
        {
            return false;
        }

        command.AddChildrenNodes(pickUpItem.Children);

        return pickUpItem != null && pickUpItem.Children != null && pickUpItem.Children.Count > 0;
    }

    private static Vector3? GetTargetPosition(Vector3 position)
    {
        // Wraps the position as a nullable so fixed transforms can feed the Func<Vector3?>
        // parameters of the node tasks.
        return position;
    }
}
