/*
 * Makes the AI use the interacted item, choosing how from the state of the AI's hand and the
 * item's type. With an empty hand, items exposing IUsableByAI get a queued UseItem command with
 * the serialized value, and other items are used at once. With something in the hand, the item is
 * only set as the item to use. The overload taking an object value queues UseItem for IUsableByAI
 * items only.
 */
using UnityEngine;

public class AIUseItemAction : BaseAction
{
    [ServiceLocatorComponent] private AIController _aIController;
    /// <summary>
    /// Only used when the hand is empty and the item exposes IUsableByAI.
    /// </summary>
    [SerializeField] private float _valueToPass;

    public override bool Available(ServiceLocator playerServiceLocator, ServiceLocator interactionItem, ServiceLocator caller)
    {
        return true;
    }
    
    public override void Perform(ServiceLocator playerServiceLocator, ServiceLocator itemInInteractionServiceLocator, ServiceLocator itemInHand)
    {      
        if (_aIController == null)
        {
            return;
        }
        
        if (_aIController.IsHandEmpty)
        {
            if(itemInInteractionServiceLocator.TryGetServiceLocatorComponent(out IUsableByAI _))
            {
                _aIController.AddCreateCommandAction(() => _aIController.Actions.UseItem(
                    itemInInteractionServiceLocator, _valueToPass));
            }
            else
            {
                _aIController.Actions.UseItem(itemInInteractionServiceLocator);
            }
        }
        else
        {
            _aIController.Actions.SetItemToUse(itemInInteractionServiceLocator);
        }
       
        base.Perform(playerServiceLocator, itemInInteractionServiceLocator, itemInHand);
    }
    
    public override void Perform(ServiceLocator playerServiceLocator, ServiceLocator itemInInteractionServiceLocator, ServiceLocator itemInHand, object valueToPass)
    {
        if (_aIController == null)
        {
            return;
        }
        
        if (!itemInInteractionServiceLocator.TryGetServiceLocatorComponent(out IUsableByAI _))
        {
            return;
        }
        
        // The cast to dynamic makes C# pick the UseItem overload at run time from the boxed
        // value's actual type, such as float or int.
        _aIController.AddCreateCommandAction(() => _aIController.Actions.UseItem(
            itemServiceLocator: itemInInteractionServiceLocator, valueToPass: (dynamic)valueToPass));
    }
}
