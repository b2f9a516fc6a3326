using System.Collections.Generic;

/// <summary>
/// Something a character can do with the item it holds and the item it looks at. Available and
/// Perform take the acting character's locator first; Available then takes the item in hand and
/// the detected item, Perform the detected item and the item in hand.
/// </summary>
public interface IAction
{
    /// <summary>
    /// Of several available actions bound to one interaction, the highest priority is offered.
    /// </summary>
    int ActionPriority { get; }
    List<AdditionalOperation> AdditionalOperations { get; set; }

    bool Available(ServiceLocator playerServiceLocator, ServiceLocator itemInHand, ServiceLocator detectedItem);
    void Perform(ServiceLocator playerServiceLocator, ServiceLocator itemInInteractionServiceLocator, ServiceLocator itemInHand);
    void Perform(ServiceLocator playerServiceLocator, ServiceLocator itemInInteractionServiceLocator, ServiceLocator itemInHand, object valueToPass);

    /// <summary>
    /// Called when the action becomes the one offered for an interaction, and OnStop when it stops
    /// being offered.
    /// </summary>
    void OnStart();
    void OnStop();
}
