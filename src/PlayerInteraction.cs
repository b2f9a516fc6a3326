using System;
using System.Collections.Generic;
using System.Linq;
using BELMETO.VirtualControllers;
using UnityEngine;

/// <summary>
/// The player's side of interacting. It reads the actions between the item in hand and the
/// looked-at item, keeps for each interaction the action available right now, shows them on the
/// item's tooltip with the item's info rows, and performs one when the player presses its input.
/// </summary>
public class PlayerInteraction : MonoBehaviour, IAvailableActions, IServiceLocatorComponent, IStartable, IUpdateable
{
    [ServiceLocatorComponent(isLocal: true)] private IVirtualController _virtualController;
    [ServiceLocatorComponent(isLocal: true)] private PlayerStateMachine _stateMachine;
    [ServiceLocatorComponent(isLocal: true)] private Hand _hand;
    [ServiceLocatorComponent] private ItemInteractionTooltipManager _tooltipManager;

    private ITooltipPoint _shownTooltipPoint;
    private ShowAdditionalInfo _shownInfo;

    public ServiceLocator MyServiceLocator { get; set; }
    public bool Enabled => enabled;

    public AvailableActions AvailableActions { get; private set; } = new AvailableActions();
    public Action<InteractionType, IAction> OnCurrentActionChanged { get; set; }
    public Dictionary<InteractionType, IAction> CurrentActions { get; set; } = new Dictionary<InteractionType, IAction>();

    public ServiceLocator ItemInHand { get; private set; }
    public ServiceLocator DetectedItem { get; private set; }

    /// <summary>
    /// New interactions start only while the player walks freely; the cancel that ends one always
    /// goes through.
    /// </summary>
    private bool CanStartInteraction => _stateMachine == null || (_stateMachine.CurrentState is PlayerMoveState && !_stateMachine.IsInputBlocked);

    public void CustomStart()
    {
        if (_virtualController != null)
            _virtualController.OnInteractionPerformed += PerformInteraction;
    }

    /// <summary>
    /// Re-reads the actions when the hand's item changed or the looked-at item is gone, then
    /// checks again which actions are available, since that changes while the player looks.
    /// </summary>
    public void CustomUpdate()
    {
        ServiceLocator handItem = _hand != null ? _hand.ItemInHand : ItemInHand;
        bool isDetectedItemDestroyed = DetectedItem == null && !ReferenceEquals(DetectedItem, null);

        if (handItem != ItemInHand || isDetectedItemDestroyed)
        {
            SetupActions(handItem, isDetectedItemDestroyed ? null : DetectedItem);
            return;
        }

        RefreshCurrentActions(false);
    }

    /// <summary>
    /// Called with what the player holds and looks at whenever either changes.
    /// </summary>
    public void SetupActions(ServiceLocator itemInHand, ServiceLocator detectedItem)
    {
        bool isNewDetectedItem = !ReferenceEquals(detectedItem, DetectedItem);
        ItemInHand = itemInHand;
        DetectedItem = detectedItem;
        AvailableActions = ActionsUtility.ReadActionsBetween(itemInHand, detectedItem);

        RefreshCurrentActions(isNewDetectedItem);
        if (isNewDetectedItem)
            UpdateShownInfo();
    }

    public IAction GetAvailableAction(InteractionType type)
    {
        return CurrentActions.TryGetValue(type, out IAction action) ? action : null;
    }

    private void PerformInteraction(InteractionType interactionType)
    {
        bool isCancel = interactionType >= InteractionType.CancelPrimaryInteraction;
        if (!isCancel && !CanStartInteraction)
            return;

        RefreshCurrentActions(false);
        IAction action = GetAvailableAction(interactionType);
        if (action == null)
            return;

        action.Perform(MyServiceLocator, DetectedItem, ItemInHand);
        RefreshCurrentActions(false);
    }

    /// <summary>
    /// Each interaction gets the available action of highest priority, the earlier listed on a
    /// tie; those that change are stopped, started and announced.
    /// </summary>
    private void RefreshCurrentActions(bool forceTooltipUpdate)
    {
        bool anyChanged = false;
        foreach (InteractionType interactionType in Enum.GetValues(typeof(InteractionType)))
        {
            IAction action = null;
            if (AvailableActions.Interactions.TryGetValue(interactionType, out List<IAction> actions) && actions != null)
                action = ChooseAvailableAction(actions);

            anyChanged |= SetCurrentAction(interactionType, action);
        }

        if (anyChanged || forceTooltipUpdate)
            UpdateTooltip();
    }

    private IAction ChooseAvailableAction(List<IAction> actions)
    {
        IAction chosen = null;
        foreach (IAction action in actions)
        {
            if (action == null || (action is UnityEngine.Object unityObject && unityObject == null))
                continue;

            if (chosen != null && action.ActionPriority <= chosen.ActionPriority)
                continue;

            if (action.Available(MyServiceLocator, ItemInHand, DetectedItem))
                chosen = action;
        }

        return chosen;
    }

    /// <summary>
    /// An action kept for another interaction as well is neither stopped nor started again.
    /// </summary>
    private bool SetCurrentAction(InteractionType interactionType, IAction action)
    {
        IAction previous = GetAvailableAction(interactionType);
        if (previous == action)
            return false;

        CurrentActions[interactionType] = action;

        if (previous != null && !CurrentActions.Values.Contains(previous))
            previous.OnStop();

        if (action != null && CurrentActions.Count(pair => pair.Value == action) == 1)
            action.OnStart();

        OnCurrentActionChanged?.Invoke(interactionType, action);
        return true;
    }

    /// <summary>
    /// The looked-at item's tooltip names it and lists the offered actions that have a tooltip;
    /// with none, or nothing looked at, it is hidden.
    /// </summary>
    private void UpdateTooltip()
    {
        if (_tooltipManager == null)
            return;

        Dictionary<InteractionType, IActionTooltip> actionTooltips = CurrentActions
            .Where(pair => pair.Value is IHasTooltip { Tooltip: not null })
            .ToDictionary(pair => pair.Key, pair => ((IHasTooltip)pair.Value).Tooltip);

        ITooltipPoint tooltipPoint = null;
        if (DetectedItem != null && actionTooltips.Count > 0)
            DetectedItem.TryGetServiceLocatorComponent(out tooltipPoint, true, false);

        if (_shownTooltipPoint != null && _shownTooltipPoint != tooltipPoint)
            _tooltipManager.HideTooltip(_shownTooltipPoint);

        _shownTooltipPoint = tooltipPoint;
        if (tooltipPoint == null)
            return;

        string itemName = DetectedItem.TryGetServiceLocatorComponent(out ItemDataContainer itemDataContainer, false, true) && itemDataContainer.ItemData != null
            ? itemDataContainer.ItemData.GetItemName()
            : string.Empty;

        _tooltipManager.ShowTooltip(tooltipPoint, new ItemInteractionTooltip(itemName, actionTooltips));
    }

    /// <summary>
    /// The looked-at item's info rows are shown when it shows them on focus, and the previous
    /// item's rows are taken down.
    /// </summary>
    private void UpdateShownInfo()
    {
        ShowAdditionalInfo info = null;
        if (DetectedItem != null && DetectedItem.TryGetServiceLocatorComponent(out ShowAdditionalInfo detectedInfo, false, false) && detectedInfo.ShowOnFocus)
            info = detectedInfo;

        if (info == _shownInfo)
            return;

        if (_shownInfo != null)
            _shownInfo.HideInfo();

        _shownInfo = info;
        if (_shownInfo != null)
            _shownInfo.ShowInfo();
    }

    private void OnDestroy()
    {
        if (_virtualController != null)
            _virtualController.OnInteractionPerformed -= PerformInteraction;
    }
}
