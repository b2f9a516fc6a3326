/*
 * Resolves and runs interactions between the item in the AI's hand and a target item. A request by
 * InteractionType goes through SetupActions, which reads the pairing from
 * ActionsUtility.ReadActionsBetween and stores the held item, the target and that result. It then
 * rebuilds CurrentActions with the first available action per type before one is looked up. A
 * request by action Type collects every action of exactly that type, with no availability check
 * and without touching that cached state. Pick-up, drop and put-down skip both lookups and use the
 * action component found on an item.
 */
#region

using System;
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using Pathfinding.RVO;
using UnityEngine;

// ReSharper disable IdentifierTypo

#endregion

public class AIInteraction
{
    /// <summary>
    /// Resolved once in the constructor, and the public methods read it without a null check.
    /// </summary>
    private AIHand _aiHand;

    public AIInteraction(ServiceLocator aiCharacter)
    {
        AICharacter = aiCharacter;

        aiCharacter.TryGetServiceLocatorComponent(out _aiHand, false, true);
    }

    public ServiceLocator AICharacter { get; }
    public AIHand AIHand => _aiHand;
    public ServiceLocator HeldItem { get; private set; }
    public ServiceLocator ItemToInteractWith { get; private set; }

    private AvailableActions AvailableActions { get; set; } = new();
    /// <summary>
    /// The value stored for a type can be null when none of its actions passed the Available check.
    /// </summary>
    private Dictionary<InteractionType, IAction> CurrentActions { get; set; } = new();

    public bool TryInteract(InteractionType interactionType, ItemDataContainer itemToInteractWith)
    {
        if (!TryGetAction(interactionType, itemToInteractWith, out var action))
            return false;

        PerformAction(action, itemToInteractWith.MyServiceLocator);
        return true;
    }

    public bool TryInteract<T>(InteractionType interactionType, ItemDataContainer itemToInteractWith, T valueToPass)
        where T : IComparable<T>
    {
        if (!TryGetAction(interactionType, itemToInteractWith, out var action))
            return false;

        PerformAction(action, itemToInteractWith.MyServiceLocator, valueToPass);
        return true;
    }

    public bool TryInteract(Type actionToPerformType, ItemDataContainer itemToInteractWith, object valueToPass)
    {
        if (!TryGetAction(actionToPerformType, itemToInteractWith, out var action))
            return false;

        // The dynamic cast defers choosing T to run time, where T becomes the value's runtime
        // type; a type that does not implement IComparable of itself fails at that binding.
        PerformAction(action, itemToInteractWith.MyServiceLocator, (dynamic) valueToPass);
        return true;
    }

    private bool TryGetAction(Type actionToPerformType, ItemDataContainer itemToInteractWith, out IAction action)
    {
        action = null;
        if (!TrySetupActions(actionToPerformType, _aiHand.ItemInHand, itemToInteractWith.MyServiceLocator,
                out var actions))
            return false;

        action = ChooseCorrectAction(actionToPerformType, actions);
        // After a successful setup the list holds only exact type matches, so this is false only
        // when NoAction itself was requested.
        return action is not null && action.GetType() != typeof(NoAction);
    }

    private bool TryGetAction(InteractionType interactionType, ItemDataContainer itemToInteractWith,
        out IAction action)
    {
        // The cache is rebuilt on every call, so a result never comes from an earlier target.
        SetupActions(_aiHand.ItemInHand, itemToInteractWith.MyServiceLocator);

        action = ChooseCorrectAction(interactionType);

        if (action is null || action.GetType() == typeof(NoAction))
            return false;

        return true;
    }

    public bool TryPickUpItem([NotNull] ServiceLocator itemToPickUp)
    {
        // Picking up needs the hand reference present and the hand empty, and a null target also
        // returns false despite the NotNull annotation.
        if (_aiHand.ItemInHand == null)
            return false;

        if (!_aiHand.IsHandEmpty)
            return false;

        if (itemToPickUp == null)
            return false;

        // Only a character with a PlayerManager needs the item to carry item data that is not
        // already in that inventory.
        if (AICharacter != null && AICharacter.TryGetServiceLocatorComponent(out PlayerManager playerManager))
        {
            if (!itemToPickUp.TryGetServiceLocatorComponent(out ItemDataContainer item) || item.ItemData == null ||
                playerManager.IsItemInInventory(item.ItemData))
                return false;
        }

        // The PickupAction comes from the item being picked up, not from the held item.
        if (!itemToPickUp.TryGetServiceLocatorComponent(out PickupAction pickupAction))
            return false;

        pickupAction.Perform(AICharacter, itemToPickUp, _aiHand.ItemInHand);
        return true;
    }

    public bool TryDropItem(bool changeRigidbodyProperties = true)
    {
        if (_aiHand.ItemInHand == null)
            return false;

        if (_aiHand.IsHandEmpty)
            return false;

        if (!_aiHand.ItemInHand.TryGetServiceLocatorComponent(out DropAction dropAction))
            return false;

        // The flag applies only to this Perform and is set back to true afterwards, so later drops
        // use the default.
        dropAction.ChangeRigidbodyProperties = changeRigidbodyProperties;
        dropAction.Perform(AICharacter, null, _aiHand.ItemInHand);
        dropAction.ChangeRigidbodyProperties = true;

        // After the drop, the colliders and RVO obstacle of whatever ItemInHand now refers to are
        // switched back on.
        ToggleCollidersAndObstacle(_aiHand.ItemInHand, true);
        return true;
    }

    private void ToggleCollidersAndObstacle(ServiceLocator serviceLocator, bool enable)
    {
        if (serviceLocator == null)
            return;
        if (serviceLocator.TryGetServiceLocatorComponent(out ItemDataContainer itemDataContainer))
            ToggleCollidersAndObstacle(itemDataContainer, enable);
    }

    private void ToggleCollidersAndObstacle(ItemDataContainer itemDataContainer, bool enable)
    {
        if (itemDataContainer == null)
            return;
        if (!itemDataContainer.MyServiceLocator.TryGetServiceLocatorComponent(out VisualItemService visualService))
            return;

        // Only colliders not already in the requested state are touched.
        var colliders = visualService.GetComponentsInChildren<Collider>().Where(collider => collider.enabled != enable).ToList();
        // GetComponentsInChildren in this form skips inactive child objects, so their colliders
        // keep their state.
        if (colliders is {Count: > 0})
            foreach (var collider in colliders)
            {
                collider.enabled = enable;
            }

        // The obstacle is looked up only on the visual service's own GameObject, not on its
        // children.
        if (visualService.TryGetComponent(out RVOSquareObstacle obstacle))
            obstacle.enabled = enable;
    }

    public bool TryPutDownItem(Vector3 itemPlacingPosition)
    {
        if (_aiHand.ItemInHand == null)
            return false;

        if (_aiHand.IsHandEmpty)
            return false;

        // Put-down uses the action stored on the held item itself.
        _aiHand.ItemInHand.TryGetServiceLocatorComponent(out PutDownAction putDownAction);
        if (putDownAction == null)
            return false;

        // The position is handed over before Perform, which gets no target item.
        putDownAction.SetupAction(itemPlacingPosition);
        putDownAction.Perform(AICharacter, null, _aiHand.ItemInHand);

        return true;
    }

    private void PerformAction(IAction action, ServiceLocator itemToInteractWith)
    {
        action.Perform(AICharacter, itemToInteractWith, _aiHand.ItemInHand);
    }

    private void PerformAction<T>(IAction action, ServiceLocator itemToInteractWith, T valueToPass)
        where T : IComparable<T>
    {
        action.Perform(AICharacter, itemToInteractWith, _aiHand.ItemInHand, valueToPass);
    }

    private IAction ChooseCorrectAction(Type actionToPerformType, List<IAction> actions)
    {
        if (actions is null)
            return null;

        // Matches exact runtime type only, so a subclass of the requested type is not chosen.
        return actions.FirstOrDefault(action => action.GetType() == actionToPerformType);
    }

    private IAction ChooseCorrectAction(InteractionType interactionType)
    {
        return GetAvailableAction(interactionType);
    }

    private void SetupActions(ServiceLocator itemInHand, ServiceLocator itemToInteractWith)
    {
        var availableActions = ActionsUtility.ReadActionsBetween(itemInHand, itemToInteractWith);
        SetupActions(availableActions, itemInHand, itemToInteractWith);
    }

    private bool TrySetupActions(Type actionToPerformType, ServiceLocator itemInHand, ServiceLocator itemToInteractWith,
        out List<IAction> actions)
    {
        actions = new List<IAction>();

        // The lists of all interaction types are searched, so matches from several types are
        // gathered together in read order.
        foreach (var (_, interaction) in ActionsUtility.ReadActionsBetween(itemInHand, itemToInteractWith).Interactions)
            actions.AddRange(interaction.Where(action => action.GetType() == actionToPerformType));
        return actions.Count > 0;
    }

    private void SetupActions(AvailableActions availableActions, ServiceLocator heldItem, ServiceLocator itemToInteractWith)
    {
        HeldItem = heldItem;
        ItemToInteractWith = itemToInteractWith;

        AvailableActions = availableActions;

        // Must run after the three assignments above, because each action's Available check reads
        // HeldItem and ItemToInteractWith.
        RefreshCurrentActions();
    }

    private void RefreshCurrentActions()
    {
        CurrentActions.Clear();
        foreach (var (interactionType, value) in AvailableActions.Interactions)
            RefreshCurrentActions(interactionType, value);
    }

    /// <summary>
    /// Stores the first action whose Available check passes, which may be null; entries for types
    /// missing from the new read are cleared beforehand.
    /// </summary>
    private void RefreshCurrentActions(InteractionType interactionType, List<IAction> actions)
    {
        // Assign actions
        var action = GetAvailableAction(actions);

        if (CurrentActions.ContainsKey(interactionType))
        {
            if (CurrentActions[interactionType] == action)
                return;

            CurrentActions[interactionType] = action;
            return;
        }

        CurrentActions.Add(interactionType, action);
    }

    private IAction GetAvailableAction(InteractionType interactionType)
    {
        // Both a type missing from the last read and a type whose stored action is null give null.
        if (CurrentActions.ContainsKey(interactionType))
            return CurrentActions[interactionType];
        return null;
    }

    [CanBeNull]
    private IAction GetAvailableAction(List<IAction> actions)
    {
        // Takes the first action in list order whose check passes for the AI, the cached held item
        // and the target; the result is null when none passes.
        return actions.FirstOrDefault(action => action.Available(AICharacter, HeldItem, ItemToInteractWith));
    }
}
