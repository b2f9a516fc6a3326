/*
 * Contract for objects that track the actions available between a held item and a detected item,
 * and the current action for each interaction type. The default three-argument SetupActions calls
 * ActionsUtility.ReadActionsBetween and then hands both locators to the two-argument version.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public interface IAvailableActions
{
    public AvailableActions AvailableActions { get; }
    public Action<InteractionType, IAction> OnCurrentActionChanged { get; set; }
    public Dictionary<InteractionType, IAction> CurrentActions { get; set; }

    void SetupActions(ServiceLocator itemInHand, ServiceLocator detectedItem);

    IAction GetAvailableAction(InteractionType type);

    public void SetupActions(AvailableActions actions, ServiceLocator itemInHand, ServiceLocator detectedItem)
    {
        AvailableActions _avActions = ActionsUtility.ReadActionsBetween(itemInHand, detectedItem);
        SetupActions(itemInHand, detectedItem);
    }
}
