/*
 * Builds the list view of a parcel. Initialize keeps the parcel's own item list and spawns one
 * ParcelItem row per entry under _itemsContentParent. Each row is linked back to the parcel, so
 * taking a row removes its item from that shared list. OnDeleteWindow runs the stored callback,
 * which lets the parcel release the player block.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class ParcelFromShopUI : MonoBehaviour, IWindow
{
    [SerializeField] private Transform _itemsContentParent;
    [SerializeField] private ParcelItem _parcelItemPrefab;

    private ParcelFromShop _parcelFromShop;
    private List<ItemData> _itemsInParcel;
    private UnityAction _onBack;

    #region Properties

    public WindowManager Manager { get; set; }
    public GameObject MyObject => gameObject;
    public int Priority { get; set; }

    public bool CanBeClosedByManager { get; set; } = true;
    public bool IsOnTop { get; set; } = true;
    public bool ShouldActivateCursor { get; set; } = true;
    public bool ShouldDeactivateCrosshair { get; set; } = true;

    #endregion

    public void Initialize(UnityAction onBack, ParcelFromShop parcelFromShop, List<ItemData> itemsInParcel)
    {
        _itemsInParcel = itemsInParcel;
        _parcelFromShop = parcelFromShop;
        _onBack = onBack;

        // With an empty list no rows are created, but onBack is already stored, so closing still
        // releases the player.
        if (_itemsInParcel.Count <= 0)
        {
            return;
        }

        foreach (ItemData itemData in _itemsInParcel)
        {
            ParcelItem parcelItem = Instantiate(_parcelItemPrefab, _itemsContentParent);
            // Each row is connected to the scene service locator before Initialize, since TakeItem
            // relies on its injected PlayerManager and NotificationsSystem.
            SceneServiceLocator.Instance.ConnectObject(parcelItem.transform);
            
            parcelItem.Initialize(itemData, _parcelFromShop);
        }
        
    }

    public void OnDeleteWindow()
    {
        _onBack?.Invoke();
    }
}
