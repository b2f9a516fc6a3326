using UnityEngine;

/// <summary>
/// Marks the part of an item that looking at it hits; its locator is the item's.
/// </summary>
public class ItemDetectable : MonoBehaviour, IServiceLocatorComponent
{
    public ServiceLocator MyServiceLocator { get; set; }
}
