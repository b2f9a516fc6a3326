/*
 * Builds behaviour-tree task and composite nodes at run time with ScriptableObject.CreateInstance.
 * Each task is configured through its SetupNode, or Initialize for TaskCallback. Each factory
 * fixes the animation type, whether a failure may interrupt, and the AIFunctionType features the
 * task needs. Callers pass only the task-specific values.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public static class NodeCreator
{
    /// <summary>
    /// Talk task that shows a message. By default notifications are on and logs and dialogue off.
    /// It needs the Communication feature.
    /// </summary>
    public static TaskDebug TaskDebug(string message = "", bool showLogs = false, bool showNotifications = true, bool showAsDialogue = false, NotificationType notificationType = NotificationType.Information)
    {
        TaskDebug task = ScriptableObject.CreateInstance<TaskDebug>();
        task.SetupNode(AIAnimationType.Talk, message, showLogs, showNotifications, showAsDialogue, notificationType, false, new List<AIFunctionType> { AIFunctionType.Communication });

        return task;
    }

    /// <summary>
    /// Walk task toward a fixed Transform; the position callback is passed as null. It needs
    /// Movement.
    /// </summary>
    public static TaskGoTo TaskGoTo(Transform target, float maxSpeed, float minInteractionDistance)
    {
        TaskGoTo task = ScriptableObject.CreateInstance<TaskGoTo>();
        task.SetupNode(AIAnimationType.Walk, null, target, maxSpeed, minInteractionDistance, true, new List<AIFunctionType> { AIFunctionType.Movement });

        return task;
    }

    /// <summary>
    /// Same walk task, but the target comes from a callback returning a nullable position, and the
    /// Transform is passed as null.
    /// </summary>
    public static TaskGoTo TaskGoTo(Func<Vector3?> getTargetPosition, float maxSpeed, float minInteractionDistance)
    {
        TaskGoTo task = ScriptableObject.CreateInstance<TaskGoTo>();
        task.SetupNode(AIAnimationType.Walk, getTargetPosition, null, maxSpeed, minInteractionDistance, true, new List<AIFunctionType> { AIFunctionType.Movement });

        return task;
    }

    /// <summary>
    /// Pick-up task for the item identified by its ServiceLocator; onItemPickedUp is handed to the
    /// node. It needs ItemInteraction.
    /// </summary>
    public static TaskPickUp TaskPickUp(ServiceLocator itemToPickUpServiceLocator, Action onItemPickedUp)
    {
        TaskPickUp task = ScriptableObject.CreateInstance<TaskPickUp>();
        task.SetupNode(itemToPickUpServiceLocator, AIAnimationType.PickUp, onItemPickedUp, true, new List<AIFunctionType> { AIFunctionType.ItemInteraction });

        return task;
    }

    /// <summary>
    /// Interact task with a primary interaction by default. It needs both ItemInteraction and
    /// MachineInteraction.
    /// </summary>
    public static TaskInteractWith TaskInteractWith(ItemDataContainer itemDataContainer, InteractionType interactionType = InteractionType.PrimaryInteraction)
    {
        TaskInteractWith task = ScriptableObject.CreateInstance<TaskInteractWith>();
        task.SetupNode(itemDataContainer, AIAnimationType.Interact, interactionType, true, new List<AIFunctionType> { AIFunctionType.ItemInteraction, AIFunctionType.MachineInteraction });

        return task;
    }

    /// <summary>
    /// valueToPass is matched on its runtime type. int and float pick their tasks, and every other
    /// value, null included, picks the bool task. The cast holds only when that class derives from
    /// TaskUseItemOnItem&lt;T&gt; for this T, so T is expected to be int, float or bool.
    /// </summary>
    public static TaskUseItemOnItem<T> TaskUseItemOnItem<T>(ItemDataContainer itemDataContainer, T valueToPass, Type actionToPerform, InteractionType interactionType = InteractionType.PrimaryInteraction) where T : IComparable<T>
    {
        // The tree holds closed types only: the int, float or bool task, chosen by the value's type.
        Type taskType = valueToPass switch { int => typeof(TaskUseItemOnItemInt), float => typeof(TaskUseItemOnItemFloat), _ => typeof(TaskUseItemOnItemBool) };
        var task = (TaskUseItemOnItem<T>)ScriptableObject.CreateInstance(taskType);
        // The held item is used on the target, which may be an item or a machine.
        task.SetupNode(itemDataContainer, AIAnimationType.UseMachine, valueToPass, actionToPerform, interactionType, true, new List<AIFunctionType> { AIFunctionType.ItemInteraction, AIFunctionType.MachineInteraction });

        return task;
    }

    /// <summary>
    /// Same type choice as TaskUseItemOnItem but without the IComparable constraint. The target is
    /// an IUsableByAI, and only MachineInteraction is needed.
    /// </summary>
    public static TaskUseItem<T> TaskUseItem<T>(T valueToPass, IUsableByAI usableByAI)
    {
        Type taskType = valueToPass switch { int => typeof(TaskUseItemInt), float => typeof(TaskUseItemFloat), _ => typeof(TaskUseItemBool) };
        var task = (TaskUseItem<T>)ScriptableObject.CreateInstance(taskType);
        task.SetupNode(valueToPass, AIAnimationType.UseMachine, usableByAI, true, new List<AIFunctionType> { AIFunctionType.MachineInteraction });

        return task;
    }

    /// <summary>
    /// Turning reuses the Walk animation. The task is interruptible by failure unless
    /// canInterruptByFailure is false. It needs Movement.
    /// </summary>
    public static TaskRotateTowards TaskRotateTowards(Func<Vector3?> getTargetPosition, float rotationSpeed, float minAngleToAccept, bool canInterruptByFailure = true)
    {
        TaskRotateTowards task = ScriptableObject.CreateInstance<TaskRotateTowards>();
        task.SetupNode(getTargetPosition, AIAnimationType.Walk, rotationSpeed, minAngleToAccept, canInterruptByFailure, new List<AIFunctionType> { AIFunctionType.Movement });

        return task;
    }

    /// <summary>
    /// Wait task that a failure never interrupts. It passes null rather than a feature list, and
    /// can switch maintenance mode on or be ended by conditionCheck.
    /// </summary>
    public static TaskWait TaskWait(float waitTime, bool turnOnMaintenanceMode = false, Func<bool> conditionCheck = null)
    {
        TaskWait task = ScriptableObject.CreateInstance<TaskWait>();
        task.SetupNode(waitTime, canInterruptByFail: false, requiredFeatures: null, turnOnMaintenanceMode, conditionCheck);

        return task;
    }

    /// <summary>
    /// Wait-style task that also gets a put-down callback and target colliders. The literal false
    /// and null match TaskWait's named canInterruptByFail and requiredFeatures arguments.
    /// </summary>
    public static TaskPresentItem TaskPresentItem(float waitTime, Action onItemPutDown, List<Collider> targetColliders, bool turnOnMaintenanceMode = false, Func<bool> conditionCheck = null)
    {
        TaskPresentItem task = ScriptableObject.CreateInstance<TaskPresentItem>();
        task.SetupNode(waitTime, onItemPutDown, targetColliders, false, null, turnOnMaintenanceMode, conditionCheck);

        return task;
    }

    /// <summary>
    /// Passes an empty feature list, where TaskWait passes null.
    /// </summary>
    public static TaskToggleColliders TaskToggleColliders(List<Collider> collidersToToggle, bool state)
    {
        TaskToggleColliders task = ScriptableObject.CreateInstance<TaskToggleColliders>();
        task.SetupNode(collidersToToggle, state, canInterruptByFail: true, new List<AIFunctionType>{});

        return task;
    }

    /// <summary>
    /// Put-down at a position read from a callback. It is interruptible by failure and needs
    /// ItemInteraction.
    /// </summary>
    public static TaskPutDown TaskPutDown(Func<Vector3?> getTargetPosition, Action onItemPutDown = null)
    {
        TaskPutDown task = ScriptableObject.CreateInstance<TaskPutDown>();
        task.SetupNode(getTargetPosition, canInterruptByFail: true, onItemPutDown, new List<AIFunctionType> { AIFunctionType.ItemInteraction });

        return task;
    }

    /// <summary>
    /// Drop task that a failure cannot interrupt; it needs ItemInteraction.
    /// </summary>
    public static TaskDrop TaskDrop()
    {
        TaskDrop task = ScriptableObject.CreateInstance<TaskDrop>();
        task.SetupNode(canInterruptByFailure: false, new List<AIFunctionType> { AIFunctionType.ItemInteraction });

        return task;
    }

    /// <summary>
    /// Not interruptible by default, with an empty feature list.
    /// </summary>
    public static TaskClearCommands TaskClearCommands(bool canInterruptByFailure = false)
    {
        TaskClearCommands task = ScriptableObject.CreateInstance<TaskClearCommands>();
        task.SetupNode(canInterruptByFailure, new List<AIFunctionType>{});

        return task;
    }

    /// <summary>
    /// Sets maintenance mode to stateToSet, optionally with its animation. It passes null features
    /// and cannot be interrupted by failure.
    /// </summary>
    public static TaskMaintenanceMode TaskMaintenanceMode(bool stateToSet, bool playAnimation = true)
    {
        TaskMaintenanceMode task = ScriptableObject.CreateInstance<TaskMaintenanceMode>();
        task.SetupNode(stateToSet, canInterruptByFail: false, requiredFeatures: null, playAnimation);

        return task;
    }

    /// <summary>
    /// Configured through Initialize rather than SetupNode. It lists Movement, ItemInteraction and
    /// MachineInteraction together.
    /// </summary>
    public static TaskCallback TaskCallback(System.Action callback)
    {
        TaskCallback task = ScriptableObject.CreateInstance<TaskCallback>();
        task.Initialize(callback, new List<AIFunctionType>{ AIFunctionType.Movement, AIFunctionType.ItemInteraction, AIFunctionType.MachineInteraction });

        return task;
    }

    /// <summary>
    /// Runs additional operations for the given ServiceLocator at two execution timings with an
    /// optional action. It is interruptible and needs ItemInteraction.
    /// </summary>
    public static TaskPerformAdditionalOperations TaskPerformAdditionalOperations(ServiceLocator serviceLocator, ExecutionTiming primaryExecutionTiming, ExecutionTiming secondaryExecutionTiming, IAction action = null)
    {
        TaskPerformAdditionalOperations task = ScriptableObject.CreateInstance<TaskPerformAdditionalOperations>();
        task.SetupNode(serviceLocator, primaryExecutionTiming, secondaryExecutionTiming, true, action, new List<AIFunctionType> { AIFunctionType.ItemInteraction });

        return task;
    }

    /// <summary>
    /// Composite nodes are returned bare, with no children or setup.
    /// </summary>
    public static NodeCommand NodeCommand()
    {
        return ScriptableObject.CreateInstance<NodeCommand>();
    }

    public static NodeSequence NodeSequence()
    {
        return ScriptableObject.CreateInstance<NodeSequence>();
    }

    public static NodeSelector NodeSelector()
    {
        return ScriptableObject.CreateInstance<NodeSelector>();
    }
}
