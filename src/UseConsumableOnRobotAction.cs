/*
 * Applies a held AI consumable. Its type and amount are reported to the AI controller's actions,
 * the target's info text is refreshed and the base action runs. Only after that is the consumable
 * asked to destroy itself.
 */
using UnityEngine;

public class UseConsumableOnRobotAction : BaseAction
{
    [Space(10)]
    [SerializeField]
    private TweenAnimationsContainer _tweenAnimationsContainer;

    [ServiceLocatorComponent]
    private AIController _aiController;

    public override bool Available(ServiceLocator playerServiceLocator, ServiceLocator interactionItem, ServiceLocator caller)
    {
        return true;
    }

    public override void Perform(ServiceLocator playerServiceLocator, ServiceLocator itemInInteractionServiceLocator, ServiceLocator itemInHand)
    {
        // If the held item has no consumable component, the action returns before any other step
        // runs.
        if(!itemInHand.TryGetServiceLocatorComponent(out ConsumableForAI consumableForAI, true, false))
        {
            return;
        }

        _aiController.Actions.AcknowledgeConsumableUsage(consumableForAI.ConsumableType, consumableForAI.Amount);

        if (itemInInteractionServiceLocator.TryGetServiceLocatorComponent(out ShowAdditionalInfo showAdditionalInfo, true, false))
        {
            showAdditionalInfo.UpdateText();
        }

        base.Perform(playerServiceLocator, itemInInteractionServiceLocator, itemInHand);

        // This is called last, after the base action has already run with the held item.
        consumableForAI.TryDestroyIngredient(playerServiceLocator, itemInInteractionServiceLocator);
    }
}
