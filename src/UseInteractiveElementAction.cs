/*
 * Acts as a pure event relay: availability is decided entirely by the base action. Both Perform
 * overloads only raise OnUseActions, ignoring the items and the passed value, and neither calls
 * base.Perform.
 */
using UnityEngine;
using UnityEngine.Events;

public class UseInteractiveElementAction : BaseAction
{
	public UnityEvent OnUseActions;

	public override bool Available(ServiceLocator playerServiceLocator, ServiceLocator interactionItem, ServiceLocator caller)
	{
		return base.Available(playerServiceLocator, interactionItem, caller);
	}

	public override void Perform(ServiceLocator playerServiceLocator, ServiceLocator itemInInteractionServiceLocator, ServiceLocator itemInHand)
	{
		OnUseActions?.Invoke();
	}

	public override void Perform(ServiceLocator playerServiceLocator, ServiceLocator itemInInteractionServiceLocator, ServiceLocator itemInHand, object valueToPass)
	{
		Perform(playerServiceLocator, itemInInteractionServiceLocator, itemInHand);
	}
}
