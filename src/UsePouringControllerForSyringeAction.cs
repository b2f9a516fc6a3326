/*
 * Links a syringe's pouring controller in hand with the pourable, fillable ingredient container
 * being interacted with. Availability adds a vote from AvailableAction on top of the base check.
 * Perform configures the controller, optionally plays tween animations, then applies the
 * controller to the machine once the animation ends.
 */
using UnityEngine;

public class UsePouringControllerForSyringeAction : UsePouringControllerAction
{
    public override bool Available(ServiceLocator playerServiceLocator, ServiceLocator interactionItem, ServiceLocator caller)
    {
        if (!base.Available(playerServiceLocator, interactionItem, caller))
            return false;
        
        // The status starts true and is passed by reference, so listeners of AvailableAction can
        // veto by setting it to false.
        var actionStatus = new ReferenceValue<bool>(true);
        AvailableAction.Invoke(actionStatus);
        return actionStatus.Value;
    }

    public override void Perform(ServiceLocator playerServiceLocator, ServiceLocator itemInInteractionServiceLocator, ServiceLocator itemInHand)
    {
        // If the controller, either pourable, either fillable or the ingredient container is
        // missing, the action stops before anything is changed.
        if (!itemInHand.TryGetServiceLocatorComponent(out SyringePouringController pastrySyringeController)) return;
      
        if (!itemInInteractionServiceLocator.TryGetServiceLocatorComponent(out IPourable itemToUsePourable))
            return;
        if (!itemInInteractionServiceLocator.TryGetServiceLocatorComponent(out IFillable itemToUseFillable))
            return;
        if (!itemInInteractionServiceLocator.TryGetServiceLocatorComponent(out IngredientContainer ingredientContainer))
            return;

        if (!itemInHand.TryGetServiceLocatorComponent(out IPourable syringePourable))
            return;
        if (!itemInHand.TryGetServiceLocatorComponent(out IFillable syringeFillable))
            return;

        itemInHand.TryGetServiceLocatorComponent(out ItemDataContainer itemDataContainer);

        // The controller is started and given both sides before any animation, so the callback
        // below works with a fully set controller.
        pastrySyringeController.StartUseController();
        pastrySyringeController.SetFillable(itemToUseFillable);
        pastrySyringeController.SetPourable(itemToUsePourable);
        pastrySyringeController.SetIngredientContainer(ingredientContainer);
        pastrySyringeController.SetSyringePourableAndFillable(syringePourable, syringeFillable);

        OnUseActionBeforeAnimation?.Invoke();

        // Runs after the animation, or immediately if there is none. The machine-use stat is
        // recorded only when the machine accepts the controller, and then the target's info text
        // is refreshed.
        UnityEngine.Events.UnityAction onAnimationFinished = () =>
        {
            if ( itemToUsePourable.UseControllerOnMachine(pastrySyringeController, itemInInteractionServiceLocator))
                InvokeUseMachineActionStat(itemInHand);

            if (itemInInteractionServiceLocator.TryGetServiceLocatorComponent(out ShowAdditionalInfo showAdditionalInfo))
                showAdditionalInfo.UpdateText();

            OnUseActionsAfterAnimation?.Invoke();
        };

        if (_tweenAnimationsContainer != null && _tweenAnimationsContainer.TweenAnimations.Length > 0)
        {
            itemInInteractionServiceLocator.TryGetServiceLocatorComponent(out TweenAnimationTarget target);
            var unityEvents = new UnityEngine.Events.UnityEvent();
            unityEvents.AddListener(onAnimationFinished);

            TweenAnimationSequencePlayer animationSequence = new TweenAnimationSequencePlayer();
            animationSequence.PlaySequence(_tweenAnimationsContainer.TweenAnimations, unityEvents, playerServiceLocator,
                itemToUsePourable.SetAnimationTarget(itemDataContainer.ItemData));
        }
        else
        {
            onAnimationFinished();
        }

        // Without an animation this runs after the finished callback; with one, it runs as soon as
        // PlaySequence returns.
        itemToUsePourable.StartUse(pastrySyringeController);
    }
}
