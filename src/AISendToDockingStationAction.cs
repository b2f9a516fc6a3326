/*
 * Action object, built in code, that sends a given AI controller to its docking station.
 */
using UnityEngine;

public class AISendToDockingStationAction : AIAction
{
    private readonly AIController _aIController;
    
    public AISendToDockingStationAction (AIController aIController)
    {
        _aIController = aIController;
        // IsAvailable is computed once here from the controller's maintenance state; Available
        // itself checks only that a controller was supplied.
        IsAvailable = _aIController != null && !_aIController.IsInMaintenanceMode;
    }
    
    public override bool Available(ServiceLocator playerServiceLocator, ServiceLocator itemInHand,
        ServiceLocator detectedItem)
    {
        if (_aIController == null)
        {
            return false;
        }
        
        return true;
    }

    public override object GetValue()
    {
        // This action carries no value, so null is returned.
        return null;
    }

    public override void Perform(ServiceLocator playerServiceLocator, ServiceLocator interactionItem,
        ServiceLocator caller)
    {
        if (_aIController == null)
        {
            return;
        }
        
        _aIController.SendToDockingStation();
    }
}
