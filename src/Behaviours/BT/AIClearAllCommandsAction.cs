/*
 * Clears the controller's queued commands. Only when constructed with the turn-off flag does it
 * also leave full and temporary maintenance mode.
 */
using Behaviours.AI;
using UnityEngine;
namespace Behaviours.BT
{
    public class AIClearAllCommandsAction : AIAction
    {
        private readonly AIController _aIController;
        private readonly bool _turnOffMaintenanceMode;
        public AIClearAllCommandsAction(AIController aIController, bool turnOffMaintenanceMode = false)
        {
            _aIController = aIController;
            _turnOffMaintenanceMode = turnOffMaintenanceMode;
            // Sets only the initial availability; the factory's clear-all menu overwrites it after
            // construction.
            IsAvailable = _aIController != null && _aIController.IsInMaintenanceMode == false;
        }
        public override bool Available(ServiceLocator playerServiceLocator, ServiceLocator itemInHand, ServiceLocator detectedItem)
        {
            if (_aIController == null) return false;
            return true;
        }
		
        public override object GetValue() => null;
		
        public override void Perform(ServiceLocator playerServiceLocator, ServiceLocator interactionItem, ServiceLocator caller)
        {
            if (_aIController == null) return; 
            _aIController.ClearAllCommands();
            // Stops after clearing unless the flag is set and the controller is in either
            // maintenance mode. Leaving full maintenance raises the change event, while leaving
            // temporary maintenance raises nothing.
            if ((_aIController.IsInMaintenanceMode == false && _aIController.IsInTemporaryMaintenanceMode == false) || _turnOffMaintenanceMode == false) return;
            if (_aIController.IsInMaintenanceMode)
            {
                _aIController.IsInMaintenanceMode = false;
                _aIController.OnMaintenanceModeChanged?.Invoke(false, false);
            }
            if (_aIController.IsInTemporaryMaintenanceMode)
            {
                _aIController.IsInTemporaryMaintenanceMode = false;
            }
        }
    }
}
