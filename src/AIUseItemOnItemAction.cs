/// <summary>
/// Action object, built in code, that makes the AI pick up the interacted item and use it on a
/// target item given at construction, with an integer amount. The three-argument Perform forwards
/// the stored Value. The four-argument Perform checks the controller, the item and the target, then
/// runs Available again, which fails whenever the inherited InteractionItem is unset. If
/// UseMaxAvailableValue is true and the item exposes IAIUsable, the amount is replaced by its
/// ValueForAI converted to int; for example, 5.0 passes 5. It then queues PickUpItemAndUseItOnItem,
/// dropping the item afterwards unless DropItemAfterUse is false.
/// </summary>
public class AIUseItemOnItemAction : AIAction<int>
{
    private readonly AIController _aIController;
    public bool UseMaxAvailableValue { get; set; } = false;
    public bool DropItemAfterUse { get; set; } = true;
    
    public AIUseItemOnItemAction(ServiceLocator targetItem, AIController aIController)
    {
        _aIController = aIController;
        TargetItem = targetItem;
    }
    
    public override bool Available(ServiceLocator playerServiceLocator, ServiceLocator itemInHand,
        ServiceLocator detectedItem)
    {
        if (InteractionItem == null)
        {
            return false;
        }

        return true;
    }

    public override void Perform(ServiceLocator playerServiceLocator, ServiceLocator interactionItem,
        ServiceLocator caller)
    {
        Perform(playerServiceLocator, interactionItem, caller, Value);
    }
    
    public override void Perform(ServiceLocator playerServiceLocator, ServiceLocator interactionItem,
        ServiceLocator caller, int valueToPass)
    {
        if (_aIController == null)
        {
            return;
        }
        
        if (interactionItem == null)
        {
            return;
        }
        
        if (TargetItem == null)
        {
            return;
        }
        
        if(!Available(playerServiceLocator, interactionItem, caller))
        {
            return;
        }

        if (UseMaxAvailableValue)
        {
            if (interactionItem.TryGetServiceLocatorComponent(out IAIUsable IAIUsable))
            {
                valueToPass = System.Convert.ToInt32(IAIUsable.ValueForAI.GetValue());
            }
        }

        _aIController.AddCreateCommandAction(() =>
            _aIController.Actions.PickUpItemAndUseItOnItem<int>(
                interactionItem, TargetItem, valueToPass, null,out _,
                true, DropItemAfterUse, UseMaxAvailableValue)
        );
    }
}
