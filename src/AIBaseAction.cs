/*
 * Lets AI controllers use an action: it holds the locators, value, callbacks and tooltips an AI
 * needs around a BaseAction, and decides availability by asking the detected item's interactables.
 * Available fails as soon as one of those interactables refuses interaction for reasons that
 * neither the held item's nor the detected item's first interactable agrees to ignore.
 * ShouldReasonsBeIgnored makes that decision. Several perform, value and lifecycle members have
 * empty bodies here.
 */
using Pathfinding;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// AIAction for the functionality that allows us to use Actions in AI controllers.
/// </summary>
[Serializable]
public class AIBaseAction : MonoBehaviour, IAIAction, IAction, IHasTooltip, IRequiredAIFunctions, IAIUsable, IServiceLocatorComponent
{
	/// <summary>
	/// Required AI functions for itemsType.
	/// </summary>
	[SerializeField] private List<AIFunctionType> _requiredAIFunctions = new List<AIFunctionType>();

	public ServiceLocator MyServiceLocator
	{
		get; set;
	}
	public ServiceLocator InteractionItem
	{
		get; set;
	}
	public ServiceLocator TargetItem
	{
		get; set;
	}
	public ReferenceValue ValueForAI
	{
		get; set;
	}
	public BaseAction BaseAction
	{
		get; set;
	}
	public bool IsActionForAI
	{
		get
		{
			return IsUsableByAI || IsControllableByAI;
		}
	}
	public Action OnActionFinished
	{
		get; set;
	}
	public Action OnDisconnectValue
	{
		get; set;
	}
	public List<AIFunctionType> RequiredFunctions
	{
		get
		{
			return _requiredAIFunctions;
		}
		set
		{
			_requiredAIFunctions = value;
		}
	}
	public bool NeedsValueToPass
	{
		get; set;
	}

	public bool IsAvailable
	{
		get; set;
	}

	public int ActionPriority
	{
		get
		{
			// Priority is read from the tooltip, so an action with no tooltip gets priority 0.
			return Tooltip?.Priority ?? 0;
		}
	}
	public bool ClampRangeToCurrentValue
	{
		get; set;
	}

	//Presentation
	public IActionTooltip Tooltip
	{
		get
		{
			return _tooltip;
		}
		set
		{
			// Only ActionTooltip instances survive this cast; any other IActionTooltip
			// implementation is stored as null, and the getter then returns null.
			_tooltip = value as ActionTooltip;
		}
	}
	[SerializeField] private ActionTooltip _tooltip;
	public IActionTooltip CategoryTooltip
	{
		get
		{
			return _categoryTooltip;
		}
		set
		{
			_categoryTooltip = value as ActionTooltip;
		}
	}
	[SerializeField] private ActionTooltip _categoryTooltip;
	public virtual ClampedValue ProgressBar
	{
		get; set;
	}

	[field:SerializeField] public bool IsUsableByAI { get; set; }
	[field: SerializeField] public bool IsControllableByAI { get; set; }
	[field: SerializeField] public bool HasAdditionalOperations { get; set; }
	[field: SerializeField] public List<AdditionalOperation> AdditionalOperations { get; set; }



	/// <summary>
	/// Is the action above available to be performed? Dynamic.
	/// </summary>
	public virtual bool Available(ServiceLocator playerServiceLocator, ServiceLocator itemInHand, ServiceLocator detectedItem)
	{
		// Only the first interactable of the held item and of the detected item is kept; these two
		// are later asked whether failure reasons may be ignored.
		itemInHand.TryGetServiceLocatorComponent<IInteractable>(out var interactionItem, true, false);

		detectedItem.TryGetServiceLocatorComponent<IInteractable>(out var detectedItemInteractable, true, false);

		if (detectedItem.TryGetAllServiceLocatorComponentsOfType<IInteractable>(out var detectedItemInteractables, true))
		{
			// A detected item with no interactables puts no limit on the action, so it stays
			// available.
			if (detectedItemInteractables == null || detectedItemInteractables.Count <= 0)
			{
				return true;
			}

			foreach (var interactable in detectedItemInteractables)
			{
				// A single refusal blocks the action unless one of the two interactables fetched
				// above accepts ignoring its reasons.
				if (!interactable.CanBeInteractedWith(out var failureReasons, playerServiceLocator, itemInHand, detectedItem) &&
					!ShouldReasonsBeIgnored(failureReasons.ToList(), interactionItem, detectedItemInteractable))
				{
					return false;
				}
			}
		}
		return true;
	}

	public bool ShouldReasonsBeIgnored(List<FailureReason> reasons, params IInteractable[] interactables)
	{
		// With no reasons to ignore, or no interactables to ask, the reasons count as ignorable,
		// so Available does not block.
		if (reasons == null || reasons.Count <= 0)
		{
			return true;
		}

		if (interactables == null || interactables.Length <= 0)
		{
			return true;
		}

		// Null entries are skipped, so if both interactables passed in by Available are null, the
		// result is false and the failure stands.
		return interactables.Where(interactable => interactable != null).Any(interactable => interactable.CheckIfReasonsShouldBeIgnored(reasons));
	}

	public virtual void Perform(ServiceLocator playerServiceLocator, ServiceLocator interactionItem, ServiceLocator caller){}

	public void Perform(ServiceLocator playerServiceLocator, ServiceLocator itemInInteractionServiceLocator, ServiceLocator itemInHand, object valueToPass)
	{

	}

	public virtual void StartFinishOfInteraction()
	{
		
	}

	public virtual void SetValue(object value)
	{
		
	}

	public void ClearActionFinishedEvent()
	{
		OnActionFinished = null;
	}
	public void InvokeActionFinished()
	{
		OnActionFinished?.Invoke();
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
