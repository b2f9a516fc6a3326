/*
 * Arrival sends a notification, starts the manager's parcel count and marks the zeppelin as
 * arrived. Using it hides the carried parcel, spawns one through the shop manager and clears that
 * mark, which CheckZeppelinIsArrived writes into the given reference value. Flying away frees the
 * manager's slot and, while shop orders remain, sends the zeppelin back to manufacture.
 */
using UnityEngine;

public class ShopZeppelin : Zeppelin
{
    [SerializeField]
    private GameObject _parcel;
    private bool _zeppelinArrived;

    public override void ZeppelinArrived()
    {
        _notificationsSystem.SendSideNotification(TranslationKeys.ZeppelinArrived, NotificationType.Information);
        _zeppelinManager.StartParcelCount();
        _zeppelinArrived = true;
    }

    public override void OnStartZeppelin()
    {
        _parcel.SetActive(true);
    }

    public override void ZeppelinFlewAway()
    {
        _zeppelinManager.ShopZeppelinIsBusy = false;
        
        if(_shopManager.ShopOrders.Count > 0)
            _zeppelinManager.ShopZeppelinGoToManufacture();

        StopAudio();
    }

    public override void UseZeppelin()
    {
        _parcel.SetActive(false);
        _shopManager.SpawnParcel(true);
        
        _zeppelinArrived = false;
    }

    public void CheckZeppelinIsArrived(ReferenceValue<bool> available)
    {
        if(!_zeppelinArrived)
        {
            available.Value = false;
            return;
        }

        available.Value = true;
    }
}
