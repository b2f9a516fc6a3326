/*
 * Serializable base action that holds the items involved, flags saying whether the AI may use or
 * control it, tooltips and finish callbacks. It decides availability by asking each interactable
 * on the detected item whether interaction is allowed. A refusal is forgiven when the first
 * interactable of the held item or of the detected item agrees to ignore the reported failure
 * reasons. Perform, SetValue, GetValue and the start, stop and register hooks do nothing here; the
 * virtual ones can be overridden by derived actions.
 */
using System;
using System.Collections.Generic;
using System.Linq;

[Serializable]
public class AIAction : IAIAction, IAction, IHasTooltip, IRequiredAIFunctions, IAIUsable, IServiceLocatorComponent
{
    private ActionTooltip _tooltip;

    private ActionTooltip _categoryTooltip;

    public ServiceLocator MyServiceLocator { get; set; }
    public ServiceLocator InteractionItem { get; set; }
    public ServiceLocator TargetItem { get; set; }
    public List<AIFunctionType> RequiredFunctions { get; set; }
    public BaseAction BaseAction { get; set; }
    public Action OnActionFinished { get; set; }
    public Action OnDisconnectValue { get; set; }
    /// <summary>
    /// True when either AI flag is set.
    /// </summary>
    public bool IsActionForAI => IsUsableByAI || IsControllableByAI;
    public bool ClampRangeToCurrentValue { get; set; }
    public bool HasAdditionalOperations { get; set; }
    public bool IsControllableByAI { get; set; }
    public bool NeedsValueToPass { get; set; }
    public bool IsUsableByAI { get; set; }
    public bool IsAvailable { get; set; }

    /// <summary>
    /// With no tooltip set, the priority falls back to 0.
    /// </summary>
    public int ActionPriority => Tooltip?.Priority ?? 0;

    public IActionTooltip Tooltip
    {
        get => _tooltip;
        // The cast with as means any IActionTooltip that is not an ActionTooltip is stored as
        // null, so the getter returns null and ActionPriority becomes 0.
        set => _tooltip = value as ActionTooltip;
    }

    public IActionTooltip CategoryTooltip
    {
        get => _categoryTooltip;
        set => _categoryTooltip = value as ActionTooltip;
    }

    public virtual ClampedValue ProgressBar { get; set; }
    public List<AdditionalOperation> AdditionalOperations { get; set; }
    public ReferenceValue ValueForAI { get; set; }

    public virtual bool Available(ServiceLocator playerServiceLocator,
        ServiceLocator itemInHand, ServiceLocator detectedItem)
    {
        // Only the first interactable of each item is fetched here; they are the candidates asked
        // to excuse failure reasons below.
        detectedItem.TryGetServiceLocatorComponent(out IInteractable interactable, true, false);
        itemInHand.TryGetServiceLocatorComponent(out IInteractable itemInInteractionInteractable, true, false);

        // If the lookup fails, or finds an empty list, the action counts as available. The first
        // refusal whose reasons are not excused returns false.
        if (detectedItem.TryGetAllServiceLocatorComponentsOfType(out List<IInteractable> interactables))
        {
            if (interactables == null || interactables.Count <= 0)
            {
                return true;
            }

            foreach (IInteractable interactableComponent in interactables)
            {
                if (!interactableComponent.CanBeInteractedWith(out HashSet<FailureReason> reasons,
                        playerServiceLocator, itemInHand,
                        detectedItem))
                {
                    if (!ShouldReasonsBeIgnored(reasons.ToList(), itemInInteractionInteractable, interactable))
                    {
                        return false;
                    }
                }
            }
        }

        return true;
    }

    public bool ShouldReasonsBeIgnored(List<FailureReason> reasons, params IInteractable[] interactables)
    {
        // No reasons, or no interactables to ask, both count as ignorable. A params array holding
        // only nulls has a nonzero length and so passes this check, but the null filter below then
        // leaves Any with nothing, giving false.
        if (reasons == null || reasons.Count <= 0)
        {
            return true;
        }

        if (interactables == null || interactables.Length <= 0)
        {
            return true;
        }

        return interactables.Where(interactable => interactable != null).Any(interactable =>
            interactable.CheckIfReasonsShouldBeIgnored(reasons));
    }

    public virtual void Perform(ServiceLocator playerServiceLocator, ServiceLocator interactionItem,
        ServiceLocator caller)
    {
    }

    public void Perform(ServiceLocator playerServiceLocator, ServiceLocator itemInInteractionServiceLocator,
        ServiceLocator itemInHand,
        object valueToPass)
    {
    }

    public virtual void StartFinishOfInteraction()
    {
    }

    public void ClearActionFinishedEvent()
    {
        // Drops every subscriber at once, so a later InvokeActionFinished does nothing until new
        // handlers are assigned.
        OnActionFinished = null;
    }

    public void InvokeActionFinished()
    {
        OnActionFinished?.Invoke();
    }

    public virtual void SetValue(object value)
    {
    }

    public void OnStart()
    {
    }

    public void OnStop()
    {
    }

    public void RegisterUsableItem()
    {
    }

    public void UnregisterUsableItem()
    {
    }

    public virtual object GetValue()
    {
        return null;
    }
}
