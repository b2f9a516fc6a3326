/*
 * Lets the AI fetch an item of a configured kind and carry it to the player. Available finds the
 * nearest registered usable item whose component type matches the one on the configured prefab,
 * and stores it as TargetItem. Perform relies on that stored target: it turns off the item's RVO
 * square obstacle and queues a fetch command on the AI controller. The controller polls
 * ConditionCheck to decide when the fetch is over. That check switches the obstacle back on, may
 * launch the item, and clears temporary maintenance mode.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Pathfinding.RVO;
using UnityEngine;
using Random = UnityEngine.Random;

public class AIFetchItemToPlayerAction : AIBaseAction
{
    [ServiceLocatorComponent] private AIController _aIController;
    [ServiceLocatorComponent] private PlayerManager _playerManager;
    [ServiceLocatorComponent] private AIUsableItemsManager _aiUsableItemsManager;
    [Range(1, 10)]
    [SerializeField]
    [Tooltip("Max distance to player after which the AI will end the action")]
    private float _maxDistanceToPlayer = 3f;
    
    [SerializeField] private ItemData _targetItemData;
    /// <summary>
    /// Size of the upward impulse given to the item's rigidbody when the AI ends up farther from
    /// the player than the max distance.
    /// </summary>
    [Range(1, 20)]
    [SerializeField]
    private float _forceMultiplier = 2f;
    
    private ServiceLocator _targetItemServiceLocator;
    private List<Collider> _targetColliders;
    private ItemData _currentItemData;
    /// <summary>
    /// Found on the item's visual during Perform and kept here so ConditionCheck can switch it back
    /// on once the fetch ends.
    /// </summary>
    private RVOSquareObstacle _obstacle;
    
    public override bool Available(ServiceLocator playerServiceLocator, ServiceLocator itemInHand,
        ServiceLocator detectedItem)
    {
        if (_aIController == null)
        {
            return false;
        }
        
        if (_aiUsableItemsManager == null)
        {
            return false;
        }

        if (_targetItemData == null)
        {
            return false;
        }
        
        if(_targetItemData.Prefab == null)
        {
            return false;
        }
        
        if(!_targetItemData.Prefab.TryGetComponent(out IAIUsable _targetItem))
        {
            return false;
        }
        
        // Only the component's runtime type is used, so the lookup matches any scene item carrying
        // the same IAIUsable implementation as the prefab.
        var type = _targetItem.GetType();

        if (!_aiUsableItemsManager.TryGetClosestItemOfType(type, out IAIUsable aiUsableComponent))
        {
            return false;
        }
        
        // Available has a side effect: Perform reads this target, so Available must run before
        // Perform for the target to be current.
        TargetItem = aiUsableComponent.MyServiceLocator;

        return true;
    }

    public override void Perform(ServiceLocator playerServiceLocator, ServiceLocator interactionItem,
        ServiceLocator caller)
    {
        if (_aIController == null)
        {
            return;
        }
        
        if (TargetItem == null)
        {
            return;
        }

        Func<bool> conditionCheck = ConditionCheck;
        _targetColliders = TargetItem.GetComponentsInChildren<Collider>()
            .Where(
            colliderToDisable => colliderToDisable.enabled
        ).ToList();

        if (TargetItem != null && TargetItem.TryGetServiceLocatorComponent(out VisualItemService myItem))
        {
            if (myItem.TryGetComponent(out _obstacle))
            {
                // Disabled so the item's RVO obstacle does not steer the AI away from the item it
                // is fetching.
                _obstacle.enabled = false;
            }
        }
        
        // The command is built later through a factory, and conditionCheck is handed over so the
        // controller can decide when the fetch finishes.
        _aIController.AddCreateCommandAction(() => _aIController.Actions.FetchItemToPlayer(
            TargetItem, conditionCheck
        ));
    }

    private bool ConditionCheck()
    {
        if (_aIController == null)
        {
            return false;
        }

        if (_playerManager == null)
        {
            return false;
        }

        if (TargetItem == null)
        {
            return false;
        }

        var isItemInInventory = _playerManager.IsItemInInventory(TargetItem);
        var playerPosition = _playerManager.PlayerPosition;

        var isDistanceBiggerThenMax = Vector3.Distance(
            _aIController.Nougat.transform.position, playerPosition) > _maxDistanceToPlayer;

        // The fetch ends when the player holds the item or the AI is more than
        // _maxDistanceToPlayer away; for example, 3.5 units with the default of 3 gives true.
        var checkResult = isItemInInventory || isDistanceBiggerThenMax;
        
        if (isDistanceBiggerThenMax)
        {
            // Makes the item a physics body again and gives it an upward impulse of
            // _forceMultiplier (2 by default), so it falls under gravity after a small hop.
            if(TargetItem.TryGetComponent(out Rigidbody rigidbody))
            {
                rigidbody.isKinematic = false;
                rigidbody.useGravity = true;
                rigidbody.AddForce(Vector3.up * _forceMultiplier, ForceMode.Impulse);
            }
        }
        
        if (checkResult)
        {
            if (_obstacle != null)
            {
                _obstacle.enabled = true;
            }
        }


        if (checkResult && _aIController.IsInTemporaryMaintenanceMode)
        {
            _aIController.IsInTemporaryMaintenanceMode = false;
        }
        
        return checkResult;
    }
}
