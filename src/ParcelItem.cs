/*
 * One row in a parcel window that turns its ItemData into a real object for the local player.
 * TakeItem spawns the item prefab one unit above the parcel and runs its PickupAction. It then
 * removes the entry from the parcel and destroys the row.
 */
using TMPro;
using UnityEngine;

public class ParcelItem : MonoBehaviour, IServiceLocatorComponent
{
    [ServiceLocatorComponent(true)] private PlayerManager _playerManager;
    [ServiceLocatorComponent(true)] private NotificationsSystem _notificationsSystem;
    
    [SerializeField] private UIImageMipmap   _itemIcon;
    [SerializeField] private TextMeshProUGUI _itemName;
    
    private ParcelFromShop _parcelFromShop;
    private ItemData       _itemData;

    public ServiceLocator MyServiceLocator { get; set; }

    public void Initialize(ItemData itemData, ParcelFromShop parcelFromShop)
    {
        // If either argument is null the fields stay unset, and TakeItem then returns at once.
        if (itemData == null || parcelFromShop == null)
        {
            return;
        }

        _parcelFromShop = parcelFromShop;
        _itemData       = itemData;
        
        _itemIcon.SetMipmap(_itemData.Icon);
        _itemName.text = _itemData.GetItemName();
    }
    
    public void TakeItem()
    {
        if (_itemData == null || _parcelFromShop == null)
        {
            return;
        }

        if (!_parcelFromShop.CanCollect)
        {
            return;
        }

        // The half-second cooldown starts before the space check. Even a take that fails for lack
        // of space blocks every row of the same parcel for 0.5 s.
        _parcelFromShop.CollectCooldown(0.5f);

        if (!_playerManager.LocalPlayer.TryGetServiceLocatorComponent(out PickingUpItemControllerForPlayer pickingUpItemController))
        {
            return;
        }

        // With a full quick-access bar the player only gets a warning, and the item stays in the
        // parcel.
        if (!pickingUpItemController.QuickAccessItemBar.IsAnySlotEmpty())
        {
            _notificationsSystem.SendSideNotification(TranslationKeys.NoSpaceInInventory, NotificationType.Warning);
            return;
        }
        
        // handle taking item
        ServiceLocator createdItem = Instantiate(_itemData.Prefab, _parcelFromShop.transform.position + Vector3.up, Quaternion.identity);
        SceneServiceLocator.Instance.ConnectObject(createdItem.transform);

        // If the prefab has no PickupAction, the spawned item stays in the world above the parcel,
        // yet it is still removed from the parcel below.
        if (createdItem.TryGetServiceLocatorComponent(out PickupAction pickupAction))
        {
            pickupAction.Perform(_playerManager.LocalPlayer, createdItem, MyServiceLocator);
        }
        
        _parcelFromShop.RemoveFromParcel(_itemData);

        Destroy(gameObject);
    }
}
