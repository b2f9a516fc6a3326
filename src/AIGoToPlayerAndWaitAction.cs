/*
 * Makes the AI walk to the player and stay there, optionally turning on maintenance mode. Perform
 * queues a GoToPlayerAndWait command with the wait time and the maintenance flag. It also hands
 * over ConditionCheck, which ends the command once the AI is more than _maxDistanceToPlayer from
 * the player.
 */
using System;
using UnityEngine;

public class AIGoToPlayerAndWaitAction : AIBaseAction
{
    [ServiceLocatorComponent] private AIController _aIController;
    [ServiceLocatorComponent] private PlayerManager _playerManager;
    
    [Range(1, 10)]
    [SerializeField]
    [Tooltip("Max distance to player after which the AI will end the action")]
    private float _maxDistanceToPlayer = 3f;
    
    /// <summary>
    /// The range allows -1, which is the default, and the value is passed to GoToPlayerAndWait
    /// unchanged.
    /// </summary>
    [SerializeField, Range(-1, 10), Tooltip("Time to stay at the player position")] private float _awaitTime = -1f;
    [SerializeField] private bool _turnOnMaintenanceMode;
    private ServiceLocator _targetItem;

    public override bool Available(ServiceLocator playerServiceLocator, ServiceLocator itemInHand,
        ServiceLocator detectedItem)
    {
        if (_aIController != null)
        {
            return true;
        }
        
        // When the injected controller is missing, Available falls back to the scene-wide service
        // locator and caches what it finds in _aIController.
        if(!SceneServiceLocator.Instance.TryGetServiceLocatorComponent(out _aIController))
        {
            return false;
        }
        
        return true;
    }

    public override void Perform(ServiceLocator playerServiceLocator, ServiceLocator interactionItem,
        ServiceLocator caller)
    {
        if (_aIController == null)
        {
            return;
        }
        
        // The interacted item is not used by the command, but a null item still stops Perform.
        if (interactionItem == null)
        {
            return;
        }

        Func<bool> conditionCheck = ConditionCheck;
        _aIController.AddCreateCommandAction(() => _aIController.Actions.GoToPlayerAndWait(
            _awaitTime, _turnOnMaintenanceMode, conditionCheck
        ));
    }

    private bool ConditionCheck()
    {
        if (_aIController == null || _playerManager == null)
        {
            return false;
        }
        
        var isDistanceBiggerThenMax = Vector3.Distance(
            _aIController.Nougat.transform.position, _playerManager.PlayerPosition) > _maxDistanceToPlayer;

        // Temporary maintenance mode is cleared here only when this action is set to turn
        // maintenance on and the AI has left the player's range.
        if (isDistanceBiggerThenMax && _turnOnMaintenanceMode)
        {
            if (_aIController.IsInTemporaryMaintenanceMode)
            {
                _aIController.IsInTemporaryMaintenanceMode = false;
            }
        }
        
        return isDistanceBiggerThenMax;
    }
    
}
