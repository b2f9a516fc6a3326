/*
 * Puts the ingredient in hand into a machine reached through the interaction target, optionally
 * after a tween sequence. Perform returns early unless both components exist and the machine's
 * check returns false. It then plays the machine's optional animation and either runs the tweens,
 * deferring the work to OnSequenceFinished, or calls that callback directly. The callback performs
 * the machine use, records a stat on success, refreshes the info text, raises OnUseActions, runs
 * the base action and finally hands one-time-use ingredients to TryDestroyIngredient.
 */
using UnityEngine;
using UnityEngine.Events;
using Object = UnityEngine.Object;

public class UseIngredientOnMachineAction : BaseAction, IUsableByAI<int>
{
	#region VARIABLES

	[ServiceLocatorComponent] private StatsManager _statsManager;
	[SerializeField] private ActionStat _useMachineAction;

	[Space(10.0f)] [SerializeField] private TweenAnimationsContainer _tweenAnimationsContainer;

	[Space(10.0f)] public UnityEvent OnUseActions;

	#endregion

	public override bool Available(ServiceLocator playerServiceLocator, ServiceLocator interactionItem, ServiceLocator caller)
	{
		return true;
	}
	
	public override void Perform(ServiceLocator playerServiceLocator, ServiceLocator itemInInteractionServiceLocator, ServiceLocator itemInHand)
	{
		if (!itemInHand.TryGetServiceLocatorComponent(out Ingredient ingredient)) return;
		if (!itemInInteractionServiceLocator.TryGetServiceLocatorComponent(out Machine machine, true, true)) return;
		// A true result from the machine's check ends the action before any animation, use or stat
		// recording.
		if (machine.CheckIngredientInMachine(ingredient, itemInInteractionServiceLocator)) return;
		
		machine.PlayOptionalAnimation(ingredient);
		
		if (_tweenAnimationsContainer?.TweenAnimations.Length > 0)
		{
			itemInInteractionServiceLocator.TryGetServiceLocatorComponent(out TweenAnimationTarget target);
		
			UnityEvent onSequenceFinished = new UnityEvent();
			onSequenceFinished.AddListener(OnSequenceFinished);
			var tweenSequence = new TweenAnimationSequencePlayer();
			tweenSequence.PlaySequence(_tweenAnimationsContainer.TweenAnimations, onSequenceFinished, playerServiceLocator, target?.MyTransform);
		
			return;
		}

		OnSequenceFinished();

		void OnSequenceFinished()
		{
			if (machine.UseIngredientOnMachine(ingredient, itemInInteractionServiceLocator))
			{
				InvokeUseMachineActionStat(itemInHand);
			}

			if (itemInInteractionServiceLocator.TryGetServiceLocatorComponent(out ShowAdditionalInfo showAdditionalInfo))
				showAdditionalInfo.UpdateText();

			OnUseActions?.Invoke();
			base.Perform(playerServiceLocator, itemInInteractionServiceLocator, itemInHand);
			// One-time-use ingredients are handed to TryDestroyIngredient only after the events
			// and base action have run, whether or not the machine use succeeded.
			if (ingredient.IsOneTimeUse)
			{
				ingredient.TryDestroyIngredient(playerServiceLocator, itemInInteractionServiceLocator);
			}
		}
	}
	/// <summary>
	/// Satisfies the int-valued overload by ignoring valueToPass and running the ordinary Perform.
	/// </summary>
	public void Perform(ServiceLocator playerServiceLocator, ServiceLocator itemInInteractionServiceLocator, ServiceLocator itemInHand,
		int valueToPass)
	{
		Perform(playerServiceLocator, itemInInteractionServiceLocator, itemInHand);
	}

	public void Use(int valueToPass)
	{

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
}
