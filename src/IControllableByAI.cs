using System.Collections.Generic;

/// <summary>
/// Something the robot can set to a value, as the player does by hand.
/// </summary>
public interface IControllableByAI
{
    bool IsControllableByAI { get; set; }
    bool HasAdditionalOperations { get; set; }
    /// <summary>
    /// Read only when HasAdditionalOperations is true.
    /// </summary>
    List<AdditionalOperation> AdditionalOperations { get; set; }
    void Perform(ServiceLocator playerServiceLocator, ServiceLocator itemInInteractionServiceLocator, ServiceLocator itemInHand, float valueToPass);
}
