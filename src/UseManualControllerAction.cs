/*
 * Attaches a manual controller in hand to a manually controllable target and applies it. Perform
 * stops unless both sides exist and the target's CheckController returns false. It then binds and
 * starts the controller, plays the target's optional animation, and either runs a tween sequence
 * aimed at a transform chosen by the target or calls ControllerManual directly. ControllerManual
 * applies the controller, records a stat on success, refreshes the info text, raises OnUseActions
 * and runs the base action. The layer toggle runs at the end of Perform itself, so when tweens
 * play it happens before the sequence ends.
 */
using UnityEngine;
using UnityEngine.Events;

public class UseManualControllerAction : BaseAction
{
	#region VARIABLES

	[ServiceLocatorComponent] private StatsManager _statsManager;
	[SerializeField] private ActionStat _useMachineAction;
	[SerializeField] private bool _changeLayer;

	[Space(10.0f)] public UnityEvent<ReferenceValue<bool>> AvailableAction;

	[Space(10.0f)] [SerializeField] private TweenAnimationsContainer _tweenAnimationsContainer;

	[Space(10.0f)] public UnityEvent OnUseActions;

	#endregion

	public override bool Available(ServiceLocator playerServiceLocator, ServiceLocator interactionItem, ServiceLocator caller)
	{
		if (!base.Available(playerServiceLocator, interactionItem, caller)) return false;

		// Listeners share one flag that starts as true and may clear it; if no listener changes
		// it, the base result stands.
		ReferenceValue<bool> isAvailable = new ReferenceValue<bool>(true);
		AvailableAction.Invoke(isAvailable);
		
		return isAvailable.Value;
	}

	public override void Perform(ServiceLocator playerServiceLocator, ServiceLocator itemInInteractionServiceLocator, ServiceLocator itemInHand)
	{
		if (!itemInHand.TryGetServiceLocatorComponent(out ManualController controller)) return;
		if (!itemInInteractionServiceLocator.TryGetServiceLocatorComponent(out IControllableManually controllableManually, true, true)) return;
		
		itemInHand.TryGetServiceLocatorComponent(out ItemDataContainer itemDataContainer, true, true);
		
		if (controllableManually.CheckController(controller, itemInInteractionServiceLocator)) return;
		
		// Binding and starting happen before the tween sequence plays, not after it.
		controller.SetControllableManually(controllableManually);
		controller.StartUseController();

		controllableManually.PlayOptionalAnimation(controller);

		if (_tweenAnimationsContainer != null && _tweenAnimationsContainer.TweenAnimations.Length > 0)
		{
			itemInInteractionServiceLocator.TryGetServiceLocatorComponent(out TweenAnimationTarget target);

			UnityEvent onSequenceFinished = new UnityEvent();
			onSequenceFinished.AddListener(OnSequenceFinished);
			var tweenSequence = new TweenAnimationSequencePlayer();
			// The animation target is supplied by the controllable, chosen from the held item's
			// ItemData.
			tweenSequence.PlaySequence(_tweenAnimationsContainer.TweenAnimations, onSequenceFinished, playerServiceLocator, controllableManually.SetAnimationTargetFor(itemDataContainer.ItemData));

			void OnSequenceFinished()
			{
				ControllerManual();
			}
		}
		else
		{
			ControllerManual();
		}

		void ControllerManual()
		{
			if (controllableManually.UseController(controller, itemInInteractionServiceLocator))
			{
				InvokeUseMachineActionStat(itemInHand);
			}

			if (itemInInteractionServiceLocator.TryGetServiceLocatorComponent(out ShowAdditionalInfo showAdditionalInfo))
				showAdditionalInfo.UpdateText();

			OnUseActions?.Invoke();
			base.Perform(playerServiceLocator, itemInInteractionServiceLocator, itemInHand);
		}

		if (itemInHand.TryGetServiceLocatorComponent(out VisualItemService visualItemService, true, true))
			ChangeVisualsLayer(visualItemService);
	}

	#region DATA SAVE

	private void InvokeUseMachineActionStat(ItemData itemData)
	{
		if (_useMachineAction == null) return;

		var actionData = new ItemDataActionStatData(itemData.Guid);
		_statsManager.AddStat(_useMachineAction, actionData);
	}

	private void InvokeUseMachineActionStat(ServiceLocator itemInHand)
	{
		if (itemInHand.TryGetServiceLocatorComponent(out ItemDataContainer itemDataContainer)) InvokeUseMachineActionStat(itemDataContainer.ItemData);
	}

	#endregion

	#region PHYSICS

	private void TryEnableRigidbodyKinematic(ServiceLocator serviceLocator)
	{
		serviceLocator.TryGetComponent(out Rigidbody rb);
		if (rb != null)
		{
			rb.isKinematic = true;
		}
	}

	/// <summary>
	/// Toggles the held item's visuals between layers; GetComponentsInChildren also returns the
	/// root's own Transform, so the root flips too. Example: with the root on Hand, every unmarked
	/// transform goes to Ignore Raycast, and the next call sees Ignore Raycast and moves them back
	/// to Hand. Transforms carrying either marker component keep their layer.
	/// </summary>
	private void ChangeVisualsLayer(VisualItemService visualItemService)
	{
		if (!_changeLayer) return;
		
		if (visualItemService == null) return;
		Transform[] childrenList = visualItemService.gameObject.GetComponentsInChildren<Transform>();

		if (visualItemService.gameObject.layer == LayerMask.NameToLayer("Hand"))
		{
			foreach (Transform child in childrenList)
			{
				if (child.GetComponent<DontChangeLayerOnThisItem>() || child.GetComponent<DesignLayerOnThisItem>()) continue;
                
				child.gameObject.layer = LayerMask.NameToLayer("Ignore Raycast");
			}
		}
		else
		{
			foreach (Transform child in childrenList)
			{
				if (child.GetComponent<DontChangeLayerOnThisItem>() || child.GetComponent<DesignLayerOnThisItem>()) continue;
				
				child.gameObject.layer = LayerMask.NameToLayer("Hand");
			}
		}
	}

	#endregion
}
