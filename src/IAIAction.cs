/*
 * Contract for actions an AI agent can run, combining tooltip, usability and service-locator roles
 * with the items involved, a completion callback and availability state.
 */
using System;
using System.Collections.Generic;

public interface IAIAction : IAction, IHasTooltip, IRequiredAIFunctions, IAIUsable, IServiceLocatorComponent
{
    ServiceLocator InteractionItem { get; set; }
    ServiceLocator TargetItem { get; set; }
    Action OnActionFinished { get; set; }
    BaseAction BaseAction { get; set; }
    bool NeedsValueToPass { get; set; }
    bool IsAvailable { get; set; }
    bool IsActionForAI { get; }
    IActionTooltip CategoryTooltip { get; set; }
    bool ShouldReasonsBeIgnored(List<FailureReason> reasons, params IInteractable[] interactables);
    void ClearActionFinishedEvent();
    void InvokeActionFinished();

    /// <summary>
    /// The default body ignores the value, so implementers that never need input do not have to
    /// provide one.
    /// </summary>
    void SetValue(object value)
    {
        
    }
}
