/*
 * Action object, built in code, that makes the AI pick up the interacted item and carry it to a
 * location of a given type. Available asks the locations manager whether that location type is
 * open to the AI. Perform queues a PickUpItemAndMoveToLocation command for the item's
 * ItemDataContainer.
 */
using UnityEngine;
using Random = UnityEngine.Random;

public class AITakeItemToLocationAction : AIAction
{
    [ServiceLocatorComponent] private LocationsManager _locationsManager;
    
    private readonly AIController _aIController;
    private readonly LocationType _locationType;
    
    public AITakeItemToLocationAction(LocationType locationType, AIController aIController)
    {
        _locationType = locationType;
        _aIController = aIController;
    }
    
    public override bool Available(ServiceLocator playerServiceLocator, ServiceLocator itemInHand,
        ServiceLocator detectedItem)
    {
        // LocationType.None means there is no destination, so the action is never offered or
        // performed for it.
        if (_locationType == LocationType.None)
        {
            return false;
        }

        if (_locationsManager == null)
        {
            return false;
        }

        return _locationsManager.IsLocationAvailableForAI(_locationType);;
    }

    public override void Perform(ServiceLocator playerServiceLocator, ServiceLocator interactionItem,
        ServiceLocator caller)
    {
        if (_aIController == null)
        {
            return;
        }
        
        if (_locationType == LocationType.None)
        {
            return;
        }

        // Items without an ItemDataContainer cannot be moved by this action, so Perform stops
        // without queuing anything.
        if (!interactionItem.TryGetServiceLocatorComponent(out ItemDataContainer  itemAtCorners, false))
        {
            return;
        }

        _aIController.AddCreateCommandAction(() => _aIController.Actions.PickUpItemAndMoveToLocation(
           itemAtCorners, _locationType, out _));
    }

    public override object GetValue()
    {
        return null;
    }
}
