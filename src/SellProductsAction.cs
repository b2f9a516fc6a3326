/*
 * Action that is always available; Perform asks the delivery machine to sell products. The machine
 * is resolved once in CustomAwake from this object's service locator.
 */
using UnityEngine;


public class SellProductsAction : BaseAction, IAwake
{
    private DeliveryMachine _deliveryMachine;

    public override bool Available(ServiceLocator playerServiceLocator, ServiceLocator itemInHand, ServiceLocator detectedItem)
    {
        return true;
    }

    public void CustomAwake()
    {
        // A missing machine is only logged here, and Perform still calls it.
        MyServiceLocator.TryGetServiceLocatorComponent(out _deliveryMachine, false, true);

        if (_deliveryMachine == null)
        {
            Debug.Log("nie udało sie pobrac Delivery Machine");
            return;
        }

    }

    public override void Perform(ServiceLocator playerServiceLocator, ServiceLocator interactionItem, ServiceLocator caller)
    {
        base.Perform(playerServiceLocator, interactionItem, caller);

        _deliveryMachine.SellProducts();
    }
}
