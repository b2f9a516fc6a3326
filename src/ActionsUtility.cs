using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Reads which actions the item in hand and the looked-at item allow between them.
/// </summary>
public static class ActionsUtility
{
    /// <summary>
    /// The actions the detected item's InteractionInfo offers for the item in hand, listed under
    /// each of their interaction keys. Nothing detected, or an item without interaction info,
    /// gives an empty set. Availability is not checked here.
    /// </summary>
    public static AvailableActions ReadActionsBetween(ServiceLocator itemInHand, ServiceLocator detectedItem)
    {
        Dictionary<InteractionType, List<IAction>> actions = new Dictionary<InteractionType, List<IAction>>();

        if (detectedItem == null ||
            !detectedItem.TryGetServiceLocatorComponent(out ItemDataContainer detectedItemData) ||
            detectedItemData.InteractionInfo == null)
            return new AvailableActions(actions);

        foreach (Interaction interaction in detectedItemData.InteractionInfo.GetInteractions(GetItemData(itemInHand)))
        {
            if (interaction == null || interaction.Action == null || interaction.InteractionKeys == null)
                continue;

            IAction action = GetOwnAction(detectedItem, interaction.Action);
            foreach (InteractionType interactionType in interaction.InteractionKeys)
            {
                if (!actions.TryGetValue(interactionType, out List<IAction> typeActions))
                {
                    typeActions = new List<IAction>();
                    actions.Add(interactionType, typeActions);
                }

                if (!typeActions.Contains(action))
                    typeActions.Add(action);
            }
        }

        return new AvailableActions(actions);
    }

    /// <summary>
    /// True when the target offers the item anything other than NoAction, available or not.
    /// </summary>
    public static bool HasAnyActionsWithObject(ServiceLocator interactionItem, ServiceLocator targetItem)
    {
        return ReadActionsBetween(interactionItem, targetItem).Interactions.Values
            .Any(actions => actions.Any(action => action is not NoAction));
    }

    private static ItemData GetItemData(ServiceLocator item)
    {
        if (item == null || !item.TryGetServiceLocatorComponent(out ItemDataContainer itemDataContainer, false, true))
            return null;

        return itemDataContainer.ItemData;
    }

    /// <summary>
    /// Interaction assets are shared by every copy of an item, so an action given as a component
    /// is performed by the item's own component of the same type, when it has one.
    /// </summary>
    private static IAction GetOwnAction(ServiceLocator item, IAction action)
    {
        if (action is not Component)
            return action;

        if (!item.TryGetAllServiceLocatorComponentsOfType(out List<IAction> ownActions, true) || ownActions.Contains(action))
            return action;

        return ownActions.FirstOrDefault(ownAction => ownAction.GetType() == action.GetType()) ?? action;
    }
}
