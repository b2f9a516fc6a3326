/*
 * Gives an AI a consumable of a set type and amount, exposed read-only; consuming it performs a
 * drop action with the two given locators plus its own, then destroys its game object.
 */
using UnityEngine;

public class ConsumableForAI : MonoBehaviour, IServiceLocatorComponent
{
    public AIConsumableType ConsumableType => _consumableType;
    public int Amount => _amount;
    
    [SerializeField] protected DropAction _dropAction;
    [SerializeField] private AIConsumableType _consumableType;
    [SerializeField] private int _amount;
    
    public ServiceLocator MyServiceLocator { get; set; }

    private void Awake()
    {
        if (_dropAction == null)
        {
            _dropAction = GetComponentInChildren<DropAction>();
        }
    }
    
    public void TryDestroyIngredient(ServiceLocator playerServiceLocator, ServiceLocator itemInInteractionServiceLocator)
    {
        // Without a drop action, whether assigned or found among the children by Awake, the item
        // stays alive and nothing happens.
        if (_dropAction == null)
        {
            return;
        }
        _dropAction.Perform(playerServiceLocator, itemInInteractionServiceLocator, MyServiceLocator);
        Destroy();
    }

    private void Destroy()
    {
        Destroy(gameObject);
    }
}
