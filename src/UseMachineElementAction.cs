/*
 * Gates and drives a MachineElementController found on the interaction target. Availability is the
 * base check narrowed by the AvailableAction listeners. Plain Perform starts the controller and
 * raises events, while the valued overload hands its value straight to the controller.
 */
using UnityEngine;
using UnityEngine.Events;

public class UseMachineElementAction : BaseAction
{
	public UnityEvent OnUseActions;
	
	public UnityEvent<ReferenceValue<bool>> AvailableAction;
	
	public ReferenceValue<float> Value { get; set; }

	public override bool Available(ServiceLocator playerServiceLocator, ServiceLocator interactionItem, ServiceLocator caller)
	{
		if (!base.Available(playerServiceLocator, interactionItem, caller)) return false;

		// Listeners share one flag that starts as true; any of them may set it to false, and the
		// last value written is returned.
		ReferenceValue<bool> isAvailable = new ReferenceValue<bool>(true);
		AvailableAction.Invoke(isAvailable);
		
		return isAvailable.Value;
	}

	public override void Perform(ServiceLocator playerServiceLocator, ServiceLocator itemInInteractionServiceLocator, ServiceLocator itemInHand)
	{
		if (itemInInteractionServiceLocator.TryGetServiceLocatorComponent(out MachineElementController machineElementController))
			machineElementController.StartUseController();

		OnUseActions?.Invoke();
		base.Perform(playerServiceLocator, itemInInteractionServiceLocator, itemInHand);
	}

	public override void Perform(ServiceLocator playerServiceLocator, ServiceLocator itemInInteractionServiceLocator, ServiceLocator itemInHand, object valueToPass)
	{
		if (itemInInteractionServiceLocator == null) return;
		// The dynamic cast makes the controller's Perform overload be chosen at run time from the
		// value's actual type.
		if (itemInInteractionServiceLocator.TryGetServiceLocatorComponent(out MachineElementController machineElementController, true, true))
			machineElementController.Perform(playerServiceLocator, itemInInteractionServiceLocator, itemInHand, (dynamic)valueToPass);
	}
}
