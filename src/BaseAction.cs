using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Base of the actions that items and machines offer. By default an action is available unless an
/// interactable on the detected item refuses for a reason nobody ignores, and performing it records
/// the optional stat for the item in hand.
/// </summary>
public abstract class BaseAction : MonoBehaviour, IAction, IHasTooltip, IRequiredAIFunctions, IAIUsable
{
    [ServiceLocatorComponent] private StatsManager _statsManager;
    [ServiceLocatorComponent] private AIUsableItemsManager _aiUsableItemsManager;

    /// <summary>
    /// The tooltip shown while nothing else has been chosen through Tooltip.
    /// </summary>
    [SerializeField] protected ActionTooltip _tooltip;
    [SerializeField] private List<AIFunctionType> _requiredAIFunctions = new List<AIFunctionType>();
    /// <summary>
    /// Recorded with the item in hand each time the action is performed; none when empty.
    /// </summary>
    [SerializeField] private ActionStat _performedStat;

    private IActionTooltip _currentTooltip;

    public ServiceLocator MyServiceLocator { get; set; }

    /// <summary>
    /// Setting it changes only the shown tooltip; setting the serialized default back restores it.
    /// </summary>
    public IActionTooltip Tooltip
    {
        get => _currentTooltip ?? _tooltip;
        set => _currentTooltip = value;
    }

    public int ActionPriority => Tooltip?.Priority ?? 0;

    public List<AIFunctionType> RequiredFunctions
    {
        get => _requiredAIFunctions;
        set => _requiredAIFunctions = value;
    }

    [field: SerializeField] public bool IsUsableByAI { get; set; }
    [field: SerializeField] public bool IsControllableByAI { get; set; }
    [field: SerializeField] public bool HasAdditionalOperations { get; set; }
    [field: SerializeField] public List<AdditionalOperation> AdditionalOperations { get; set; }
    public bool ClampRangeToCurrentValue { get; set; }
    public ReferenceValue ValueForAI { get; set; }
    public Action OnDisconnectValue { get; set; }

    /// <summary>
    /// Every interactable on the detected item must accept the interaction, or its reasons must be
    /// ignored by the interactable of the item in hand or of the detected item. Nothing detected
    /// leaves nothing to refuse.
    /// </summary>
    public virtual bool Available(ServiceLocator playerServiceLocator, ServiceLocator itemInHand, ServiceLocator detectedItem)
    {
        if (detectedItem == null)
            return true;

        if (!detectedItem.TryGetAllServiceLocatorComponentsOfType(out List<IInteractable> interactables, true))
            return true;

        IInteractable itemInHandInteractable = null;
        if (itemInHand != null)
            itemInHand.TryGetServiceLocatorComponent(out itemInHandInteractable, true, false);
        detectedItem.TryGetServiceLocatorComponent(out IInteractable detectedInteractable, true, false);

        foreach (IInteractable interactable in interactables)
        {
            if (interactable.CanBeInteractedWith(out HashSet<FailureReason> failureReasons, playerServiceLocator, itemInHand, detectedItem))
                continue;

            if (!ShouldReasonsBeIgnored(failureReasons?.ToList(), itemInHandInteractable, detectedInteractable))
                return false;
        }

        return true;
    }

    /// <summary>
    /// No reasons, or nobody to judge them, counts as ignorable; otherwise one interactable
    /// ignoring all of them is enough.
    /// </summary>
    public bool ShouldReasonsBeIgnored(List<FailureReason> reasons, params IInteractable[] interactables)
    {
        if (reasons == null || reasons.Count <= 0)
            return true;

        if (interactables == null || interactables.Length <= 0)
            return true;

        return interactables.Where(interactable => interactable != null).Any(interactable => interactable.CheckIfReasonsShouldBeIgnored(reasons));
    }

    /// <summary>
    /// Subclasses call this once their work is done, so the stat is recorded only for a performed
    /// action.
    /// </summary>
    public virtual void Perform(ServiceLocator playerServiceLocator, ServiceLocator itemInInteractionServiceLocator, ServiceLocator itemInHand)
    {
        ApplyPerformedStat(itemInHand);
    }

    /// <summary>
    /// Actions that take no value perform as without one.
    /// </summary>
    public virtual void Perform(ServiceLocator playerServiceLocator, ServiceLocator itemInInteractionServiceLocator, ServiceLocator itemInHand, object valueToPass)
    {
        Perform(playerServiceLocator, itemInInteractionServiceLocator, itemInHand);
    }

    public virtual void OnStart()
    {
    }

    public virtual void OnStop()
    {
    }

    /// <summary>
    /// Registered only when the robot may use or control it.
    /// </summary>
    public void RegisterUsableItem()
    {
        if (_aiUsableItemsManager == null)
            return;

        if (!IsUsableByAI && !IsControllableByAI)
            return;

        _aiUsableItemsManager.RegisterItem(this);
    }

    public void UnregisterUsableItem()
    {
        if (_aiUsableItemsManager == null)
            return;

        _aiUsableItemsManager.UnregisterItem(this);
    }

    private void ApplyPerformedStat(ServiceLocator itemInHand)
    {
        if (_performedStat == null || _statsManager == null || itemInHand == null)
            return;

        if (!itemInHand.TryGetServiceLocatorComponent(out ItemDataContainer itemDataContainer, false, true) || itemDataContainer.ItemData == null)
            return;

        _statsManager.AddStat(_performedStat, new ItemDataActionStatData(itemDataContainer.ItemData.Guid));
    }
}
