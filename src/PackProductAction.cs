/*
 * Always available; after the base handling it tells the PackagingMachine found on its own locator
 * to start packing.
 */
using UnityEngine;

public class PackProductAction : BaseAction, IAwake
{
    private PackagingMachine _packagingMachine;

    

    public override bool Available(ServiceLocator playerServiceLocator, ServiceLocator itemInHand, ServiceLocator detectedItem)
    {
        return true;
    }

    /// <summary>
    /// Must run before Perform, because Perform uses the machine this lookup stores; when the
    /// lookup fails it only logs.
    /// </summary>
    public void CustomAwake()
    {
        MyServiceLocator.TryGetServiceLocatorComponent(out _packagingMachine, false, true);

        if (_packagingMachine == null)
        {
            Debug.Log($"nie udało sie pobrac Delivery Machine");
            return;
        }
    }

    public override void Perform(ServiceLocator playerServiceLocator, ServiceLocator interactionItem, ServiceLocator caller)
    {
        base.Perform(playerServiceLocator, interactionItem, caller);
        _packagingMachine.StartPacking();
    }
}
