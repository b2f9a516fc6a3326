/*
 * Uses a MachinePart on the interaction target and raises OnUseActions. Both overloads do the same
 * thing, since the valued one discards its value.
 */
using UnityEngine;
using UnityEngine.Events;

public class UseMachinePartAction : BaseAction
{
	public UnityEvent OnUseActions;

	public override bool Available(ServiceLocator playerServiceLocator, ServiceLocator interactionItem, ServiceLocator caller)
	{
		return base.Available(playerServiceLocator, interactionItem, caller);
	}

	public override void Perform(ServiceLocator playerServiceLocator, ServiceLocator itemInInteractionServiceLocator, ServiceLocator itemInHand)
	{
		if (itemInInteractionServiceLocator == null) return;
		// Without a target or a MachinePart nothing happens and OnUseActions is not raised;
		// base.Perform is not called from this action.
		if (!itemInInteractionServiceLocator.TryGetServiceLocatorComponent(out MachinePart machinePart, false, true)) return;

		machinePart.Use(float.MinValue);

		OnUseActions?.Invoke();
	}


	public override void Perform(ServiceLocator playerServiceLocator, ServiceLocator itemInInteractionServiceLocator, ServiceLocator itemInHand, object valueToPass)
	{
		Perform(playerServiceLocator, itemInInteractionServiceLocator, itemInHand);
	}
}
