/*
 * Decides when a pouring controller in hand may be used and runs the pour. Available chains the
 * base check, the caller's interactables, an AI-only shortcut, the AvailableAction listeners and
 * the fullness rules. Perform takes the target's IPourable and IFillable, prepares syringe
 * controllers, starts the controller, then either plays a tween sequence or calls
 * PerformPouringController at once. pourable.StartUse runs right after that choice, so when tweens
 * play it precedes the callback. The valued overload pours a given int amount from the held item
 * straight into the target.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class UsePouringControllerAction : BaseAction
{
	#region VARIABLES

	[ServiceLocatorComponent] protected StatsManager _statsManager;
	[SerializeField] protected bool _canUseWhenFull = false;
	[SerializeField] protected ActionStat _useMachineAction;

	[Space(10.0f)] [SerializeField] protected TweenAnimationsContainer _tweenAnimationsContainer;

	[Space(10.0f)] public UnityEvent<ReferenceValue<bool>> AvailableAction;

	[Space(10.0f)] public UnityEvent OnUseActionBeforeAnimation;
	[Space(10.0f)] public UnityEvent OnUseActionsAfterAnimation;

	#endregion

	public override bool Available(ServiceLocator playerServiceLocator, ServiceLocator interactionItem, ServiceLocator caller)
	{
		if (!base.Available(playerServiceLocator, interactionItem, caller)) return false;

		// Every IInteractable on the caller must accept the interaction; the first refusal makes
		// the action unavailable.
		if (caller.TryGetAllServiceLocatorComponentsOfType(out List<IInteractable> interactables))
		{
			foreach (IInteractable interactable in interactables)
			{
				if (!interactable.CanBeInteractedWith(out var _, playerServiceLocator, interactionItem, caller)) return false;
			}
		}

		// For an AI player whose target has an IngredientContainer, the answer is simply whether
		// that container holds anything; the listeners and fullness rules are skipped.
		if (playerServiceLocator.TryGetServiceLocatorComponent(out IAI _, true, true))
		{
			if (interactionItem.TryGetServiceLocatorComponent(out IngredientContainer targetContainer, true, true))
				return !targetContainer.IsEmpty;
		}

		ReferenceValue<bool> isAvailable = new ReferenceValue<bool>(true);
		AvailableAction.Invoke(isAvailable);

		// Unless _canUseWhenFull is set, an empty container on the interaction item or a full
		// container on the caller blocks use, whatever the listeners decided.
		if (!_canUseWhenFull && isAvailable)
		{
			if (interactionItem.TryGetServiceLocatorComponent(out IngredientContainer itemInPlayerHandContainer, true, true) &&
			    itemInPlayerHandContainer.IsEmpty) return false;

			if (caller.TryGetServiceLocatorComponent(out IngredientContainer playerContainer, true, true) && playerContainer.IsFull) return false;
		}

		return isAvailable.Value;
	}

	public override void Perform(ServiceLocator playerServiceLocator, ServiceLocator itemInInteractionServiceLocator, ServiceLocator itemInHand)
	{
		if (!itemInHand.TryGetServiceLocatorComponent(out PouringController controller)) return;
		// Both interfaces come from the interaction target; in this overload the held item
		// supplies only the controller, unlike in the valued overload.
		if (!itemInInteractionServiceLocator.TryGetServiceLocatorComponent(out IPourable pourable, true, true)) return;
		if (!itemInInteractionServiceLocator.TryGetServiceLocatorComponent(out IFillable fillable, true, true)) return;

		itemInHand.TryGetServiceLocatorComponent(out ItemDataContainer itemDataContainer, true, true);

		// Syringe controllers also need the target container and pourable before use, and the
		// syringe's own pourable and fillable; the cast yields null when the fillable is not an
		// IngredientContainer.
		if (itemInHand.TryGetServiceLocatorComponent(out SyringePouringController syringePouringController))
		{
			syringePouringController.SetFillable(fillable);
			syringePouringController.SetIngredientContainer(fillable as IngredientContainer);
			syringePouringController.SetPourable(pourable);
			itemInHand.TryGetServiceLocatorComponent(out IPourable syringePourable);
			itemInHand.TryGetServiceLocatorComponent(out IFillable syringeFillable);
			syringePouringController.SetSyringePourableAndFillable(syringePourable, syringeFillable);
		}

		controller.StartUseController();

		// The fillable is given to the controller after it starts and before
		// OnUseActionBeforeAnimation fires.
		controller.SetFillable(fillable);
		OnUseActionBeforeAnimation?.Invoke();

		if (_tweenAnimationsContainer != null && _tweenAnimationsContainer.TweenAnimations.Length > 0)
		{
			itemInInteractionServiceLocator.TryGetServiceLocatorComponent(out TweenAnimationTarget target);

			UnityEvent onSequenceFinished = new UnityEvent();
			onSequenceFinished.AddListener(OnSequenceFinished);
			var tweenSequence = new TweenAnimationSequencePlayer();
			tweenSequence.PlaySequence(_tweenAnimationsContainer.TweenAnimations, onSequenceFinished, playerServiceLocator,
				pourable.SetAnimationTarget(itemDataContainer.ItemData));

			void OnSequenceFinished()
			{
				PerformPouringController();
			}
		}
		else
		{
			PerformPouringController();
		}

		void PerformPouringController()
		{
			// The stat is recorded only when the pourable reports success; the info refresh, the
			// after-animation event and base.Perform run regardless.
			if (pourable.UseControllerOnMachine(controller, itemInInteractionServiceLocator))
			{
				InvokeUseMachineActionStat(itemInHand);
			}

			if (itemInInteractionServiceLocator.TryGetServiceLocatorComponent(out ShowAdditionalInfo showAdditionalInfo))
				showAdditionalInfo.UpdateText();

			OnUseActionsAfterAnimation?.Invoke();
			base.Perform(playerServiceLocator, itemInInteractionServiceLocator, itemInHand);
		}

		pourable.StartUse(controller);
	}

	public override void Perform(ServiceLocator playerServiceLocator, ServiceLocator itemInInteractionServiceLocator, ServiceLocator itemInHand,
		object valueToPass)
	{
		// Only a boxed int gets through: null returns at once, and any other type, such as a boxed
		// long 5, fails the pattern check. Example: a boxed int 5 pours an amount of 5 from the
		// held item's pourable into the target's fillable.
		if ((dynamic)valueToPass == null) return;
		if (!(valueToPass is int i)) return;

		if (!itemInInteractionServiceLocator.TryGetServiceLocatorComponent(out IFillable fillable, true, true)) return;
		if (!itemInHand.TryGetServiceLocatorComponent(out IPourable pourable, true, true)) return;

		// Here the syringe receives the held pourable and the target fillable as its own pair, and
		// no separate fillable setter is called.
		if (itemInHand.TryGetServiceLocatorComponent(out SyringePouringController syringePouringController))
		{
			syringePouringController.SetIngredientContainer(fillable as IngredientContainer);
			syringePouringController.SetPourable(pourable);
			syringePouringController.SetSyringePourableAndFillable(pourable, fillable);
		}

		pourable.Pour(fillable, i);
	}

	public void Use(int valueToPass)
	{
		
	}

	#region DATA SAVE

	protected void InvokeUseMachineActionStat(ItemData itemData)
	{
		if (_useMachineAction == null) return;

		var actionData = new ItemDataActionStatData(itemData.Guid);
		_statsManager.AddStat(_useMachineAction, actionData);
	}

	protected void InvokeUseMachineActionStat(ServiceLocator itemInHand)
	{
		if (itemInHand.TryGetServiceLocatorComponent(out ItemDataContainer itemDataContainer)) InvokeUseMachineActionStat(itemDataContainer.ItemData);
	}

	#endregion
}
