/// <summary>
/// Adds typed Use and Perform methods; Perform also takes three service locators.
/// </summary>
public interface IUsableByAI<T> : IUsableByAI
{
    void Perform(ServiceLocator playerServiceLocator, ServiceLocator itemInInteractionServiceLocator, ServiceLocator itemInHand, T valueToPass);
    void Use(T valueToPass);
}
