/// <summary>
/// Lets the AI use an item with a float value. Available always returns true. Perform returns
/// without effect unless the controller and InteractionItem are set and the interactionItem
/// argument carries an IUsableByAI component. In that case it queues a deferred creator on the
/// controller that calls Actions.UseItem with that item and value, rather than building the command
/// at once.
/// </summary>
public class AIUseUsableItemAction : AIAction<float>
{
    private readonly AIController _aIController;

    public AIUseUsableItemAction(ServiceLocator interactionItem, AIController aIController, float value = 0f)
    {
        _aIController = aIController;
        InteractionItem = interactionItem;
        Value = value;
    }

    public override bool Available(ServiceLocator playerServiceLocator, ServiceLocator itemInHand,
        ServiceLocator detectedItem)
    {
        return true;
    }

    public override void Perform(ServiceLocator playerServiceLocator, ServiceLocator interactionItem,
        ServiceLocator caller, float valueToPass)
    {
        if (_aIController == null)
        {
            return;
        }

        if (InteractionItem == null)
        {
            return;
        }

        if (!interactionItem.TryGetServiceLocatorComponent(out IUsableByAI usableItem, true, true))
        {
            return;
        }

        _aIController.AddCreateCommandAction(
            () => _aIController.Actions.UseItem(interactionItem, valueToPass), null);
    }
}
