/// <summary>
/// Action object, built in code, that makes the AI operate a controllable item with a float input;
/// NeedsValueToPass is set in the constructor. The three-argument Perform forwards the stored Value
/// to the four-argument overload. That overload checks the controller, the stored InteractionItem,
/// and that the passed item exposes IUsableByAI. Only then does it queue a UseControllableItem
/// command with that value on the passed item. Available always returns true, so these checks
/// happen only in Perform.
/// </summary>
public class AIUseControllableItemAction : AIAction<float>
{
    private readonly AIController _aIController;
    
    public AIUseControllableItemAction(ServiceLocator interactionItem, AIController aIController)
    {
        _aIController = aIController;
        InteractionItem = interactionItem;
        NeedsValueToPass = true;
    }
    
    public override bool Available(ServiceLocator playerServiceLocator, ServiceLocator itemInHand,
        ServiceLocator detectedItem)
    {
        return true;
    }

    public override void Perform(ServiceLocator playerServiceLocator, ServiceLocator interactionItem,
        ServiceLocator caller)
    {
        Perform(playerServiceLocator, interactionItem, caller, Value);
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
        
        if(!interactionItem.TryGetServiceLocatorComponent(out IUsableByAI usable))
        {
            return;
        }
        
        _aIController.AddCreateCommandAction(() => _aIController.Actions.UseControllableItem(
            interactionItem, valueToPass, out _));
    }
}
