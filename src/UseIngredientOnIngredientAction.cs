/*
 * Combines the ingredient held in hand with the ingredient being interacted with, optionally after
 * a tween sequence. Perform returns early unless both sides carry an Ingredient. It then either
 * plays the configured tweens and defers the real work to the local OnSequenceFinished callback,
 * or calls that callback at once. The callback applies the ingredient, records a stat on success,
 * refreshes the info text, raises OnUseActions and runs the base action.
 */
using UnityEngine;
using UnityEngine.Events;

public class UseIngredientOnIngredientAction : BaseAction
{
	#region VARIABLES

	[ServiceLocatorComponent] private StatsManager _statsManager;
	[SerializeField] private ActionStat _useIngredientAction;

	[Space(10.0f)] [SerializeField] private TweenAnimationsContainer _tweenAnimationsContainer;

	[Space(10.0f)] public UnityEvent OnUseActions;

	#endregion

	public override bool Available(ServiceLocator playerServiceLocator, ServiceLocator interactionItem, ServiceLocator caller)
	{
		return true;
	}

	public override void Perform(ServiceLocator playerServiceLocator, ServiceLocator itemInInteractionServiceLocator, ServiceLocator itemInHand)
	{
		if (!itemInHand.TryGetServiceLocatorComponent(out Ingredient ingredientInHand)) return;

		if (!itemInInteractionServiceLocator.TryGetServiceLocatorComponent(out Ingredient ingredient)) return;

		// A null container makes the lifted comparison null > 0 evaluate to false, so both a
		// missing container and an empty array take the immediate path below.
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
			// The stat is recorded only when the combination reports success; the info refresh,
			// the event and the base call run either way.
			if (ingredient.UseIngredientOnIngredient(ingredientInHand))
				InvokeUseIngredientActionStat(itemInHand);

			if (itemInInteractionServiceLocator.TryGetServiceLocatorComponent(out ShowAdditionalInfo showAdditionalInfo))
				showAdditionalInfo.UpdateText();

			OnUseActions?.Invoke();
			base.Perform(playerServiceLocator, itemInInteractionServiceLocator, itemInHand);
		}
	}

	#region DATA SAVE

	private void InvokeUseIngredientActionStat(ItemData itemData)
	{
		if (_useIngredientAction == null) return;

		var actionData = new ItemDataActionStatData(itemData.Guid);
		_statsManager.AddStat(_useIngredientAction, actionData);
	}

	private void InvokeUseIngredientActionStat(ServiceLocator itemInHand)
	{
		if (itemInHand.TryGetServiceLocatorComponent(out ItemDataContainer itemDataContainer)) InvokeUseIngredientActionStat(itemDataContainer.ItemData);
	}

	#endregion
}
