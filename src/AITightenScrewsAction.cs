/*
 * Action object, built in code, that makes the AI repair each damaged maintenance element of an
 * item. Perform needs the item to expose both IUsableByAI and a MaintenanceController. It then
 * queues one UseItem command per damaged element and passes the same float value to each.
 */
using System.Linq;
using UnityEngine;

public class AITightenScrewsAction : AIAction<float>
{
    private readonly AIController _aIController;

    public AITightenScrewsAction(ServiceLocator interactionItem, AIController aIController)
    {
        _aIController = aIController;
        InteractionItem = interactionItem;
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
        
        if(!interactionItem.TryGetServiceLocatorComponent(out IUsableByAI usable))
        {
            return;
        }
        
        if (!interactionItem.TryGetServiceLocatorComponent(out MaintenanceController maintenanceController))
        {
            return;
        }
        
        // Where is lazy, so damage state is read as the loop runs; for example, three damaged
        // elements queue three separate UseItem commands.
        var maintenanceElements = maintenanceController.MaintenanceElements.Where(
            element => element.IsDamaged);

        foreach (var maintenanceElement in maintenanceElements)
        {
            var maintenanceElementServiceLocator = maintenanceElement.MyServiceLocator;
            
            if (maintenanceElementServiceLocator == null)
            {
                // An element without its own service locator cannot be targeted by UseItem, so it
                // is skipped.
                continue;
            }
            
            // Each lambda captures the loop-local locator, so every queued command targets its own
            // element.
            _aIController.AddCreateCommandAction(() => _aIController.Actions.UseItem(
                maintenanceElementServiceLocator, valueToPass
            ));
        }
    }
}
