/// <summary>
/// An action that can always be chosen but has no effect when performed.
/// </summary>
public class NoAction : BaseAction
{
    public override bool Available(ServiceLocator playerServiceLocator, ServiceLocator interactionItem, ServiceLocator caller)
    {
        return true;
    }
    
    public override void Perform(ServiceLocator playerServiceLocator, ServiceLocator itemInInteractionServiceLocator, ServiceLocator itemInHand)
    {
    }
}
