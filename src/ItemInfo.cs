/*
 * Tracks whether an item is picked up and raises the event with the new value on every set, even
 * when the value is unchanged.
 */
using System;
using UnityEngine;

public class ItemInfo : MonoBehaviour, IServiceLocatorComponent
{
    private bool _itemPickedUp = false;

    public ServiceLocator MyServiceLocator { get; set; }

    public event Action<bool> OnItemPickedUpOrDropped;
    public bool ItemPickedUp
    {
        get => _itemPickedUp;
        set
        {
            _itemPickedUp = value;
            OnItemPickedUpOrDropped?.Invoke(value);
        }
    }
}
