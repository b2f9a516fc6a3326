/*
 * Holds an item's data and interaction info as a service-locator component, exposing the
 * interaction info read-only.
 */
using UnityEngine;

public class ItemDataContainer : MonoBehaviour, IServiceLocatorComponent
{
    [SerializeField]
    private InteractionInfo _interactionInfo = null;

    [SerializeField]
    private ItemDataDatabase _itemDataDatabase = null;

    public ItemData ItemData;

    public InteractionInfo InteractionInfo => _interactionInfo;


    public ServiceLocator MyServiceLocator { get; set; }


    public void CustomAwake()
    {
    }
}
