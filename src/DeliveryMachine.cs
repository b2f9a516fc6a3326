/*
 * Ships the final products tracked in a machine's bay. AddFinalProduct and RemoveFinalProduct keep
 * the list. SellProducts checks the doors, the zeppelin and the list, then plays a sending
 * animation that opens two flaps and spawns a DeliveryBalloon. The products are parented under the
 * balloon, and OnZeppelinCollectOrder is passed in as its callback. On collection the products are
 * sold through the orders manager, the shipping spot is detached and the machine is cleared.
 * _inUse blocks repeat sales and door opening during a shipment, and _shiping is saved so a loaded
 * game can restart one.
 */
using DG.Tweening;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class DeliveryMachine : Machine, IStartable
{
    [ServiceLocatorComponent]
    private OrdersManager _ordersManager;
    
    [ServiceLocatorComponent]
    private ZeppelinManager _zeppelinManager;
    
    [ServiceLocatorComponent]
    private ItemsManager _itemsManager;


    [SerializeField]
    private DoorInfo _doorInfo;
    [SerializeField]
    private Transform _castPoint;
    [SerializeField]
    private Transform _baloonSpawnPoint;
    [SerializeField]
    private Transform _flapDoorLeft;
    [SerializeField]
    private Transform _flapDoorRight;
    [SerializeField]
    private DeliveryBalloon _deliveryBalloonPrefab;

    [SerializeField]
    private PressButtonAnimation _pressButtonAnimation;

    private DeliveryBalloon _createdDeliveryBallon;
    private List<FinalProduct> _finalProductsInside = new List<FinalProduct>();
    private List<string> _shippedProducts = new List<string>();
    /// <summary>
    /// Half-extents for the overlap box in CheckItemsInside, so the box spans 1 x 4 x 0.8 units
    /// around _castPoint.
    /// </summary>
    private Vector3 sizeOfRaycast = new Vector3(0.5f, 2f, 0.4f);
    /// <summary>
    /// Last non-null spot passed to AddFinalProduct. It is detached after the zeppelin collects.
    /// </summary>
    private FinalProductDropItemTarget _shippingSpot;
    /// <summary>
    /// True from a successful SellProducts until ClearMachine runs; CheckCanOpenDoor reports false
    /// during that time.
    /// </summary>
    private bool _inUse;
    /// <summary>
    /// Written by CollectData and restored by Initialize. LoadProducts restarts the sale when it is
    /// true and products are tracked.
    /// </summary>
    private bool _shiping;

    public void CustomStart()
    {
        StartCoroutine(LoadProducts());
    }

    /// <summary>
    /// A missing _doorInfo returns false, so SellProducts treats it like an open door and shows the
    /// close-door warning.
    /// </summary>
    private bool CheckIfDoorAreClosed()
    {
        if (_doorInfo == null)
        {
            Debug.Log("The right door reference is missing");
            return false;
        }

        bool doorAreClosed = true;
        foreach (DoorSettings item in _doorInfo.DoorsSettings)
        {
            if (item.Opened)
            {
                doorAreClosed = false;
                break;
            }
        }

        return doorAreClosed;
    }

    /// <summary>
    /// Gathers every FinalProduct whose collider overlaps the box at _castPoint. The out list is a
    /// new list each call and is empty when nothing is found.
    /// </summary>
    private bool CheckItemsInside(out List<FinalProduct> finalProductsInside)
    {
        Collider[] colliders = Physics.OverlapBox(_castPoint.position, sizeOfRaycast, Quaternion.identity);
        finalProductsInside = new List<FinalProduct>();
        foreach (var item in colliders)
        {
            if (item.TryGetComponent(out FinalProduct finalProduct))
            {
                finalProductsInside.Add(finalProduct);
            }
        }
        
        return finalProductsInside.Count > 0;
    }

    public void AddFinalProduct(FinalProduct finalProduct, FinalProductDropItemTarget shippingSpot)
    {
        if (finalProduct == null)
        {
            return;
        }

        if (shippingSpot == null)
        {
            return;
        }

        // The spot is stored before the duplicate check, so re-adding a tracked product still
        // replaces the spot.
        _shippingSpot = shippingSpot;
        
        if (_finalProductsInside.Contains(finalProduct))
        {
            return;
        }
        
        _finalProductsInside.Add(finalProduct);
    }

    public void RemoveFinalProduct(FinalProduct finalProduct)
    {
        if (finalProduct == null)
        {
            return;
        }
        
        _finalProductsInside.Remove(finalProduct);
    }

    public void SellProducts()
    {
        // The button animation plays on every press, including presses that are refused below.
        if (_pressButtonAnimation != null)
        {
            _pressButtonAnimation.DoAnimation();
        }
        
        // During a shipment, further presses return here without any notification.
        if (_inUse)
        {
            return;
        }

        if (!CheckIfDoorAreClosed())
        {
            _notificationsSystem.SendSideNotification(TranslationKeys.CloseDoor, NotificationType.Warning);
            Logger?.Log(LogType.Log, "Delivery Machine", this, "Door are open");
            return;
        }

        // The sale is refused while the zeppelin manager reports the order zeppelin busy.
        if (_zeppelinManager.OrderZeppelinIsBusy)
        {
            _notificationsSystem.SendSideNotification(TranslationKeys.ZeppelinIsOnWay, NotificationType.Warning);
            Logger?.Log(LogType.Log, "Delivery Machine", this, "Zeppelin is on its way");
            return;
        }

        if (_finalProductsInside != null && _finalProductsInside.Count > 0)
        {
            // Both flags are set before the animation starts, so a press during the flap tween
            // returns early.
            _inUse = true;
            _shiping = true;
            StartSendingAnimation();
            // The orders counter stops as soon as shipping starts, well before the zeppelin
            // collects.
            _ordersManager.StopCounter();
            Logger?.Log(LogType.Log, "Delivery Machine", this, $"The balloon took products: {_finalProductsInside.Count}");
            return;
        }
        else
        {
            _notificationsSystem.SendSideNotification(TranslationKeys.NoProductForSale, NotificationType.Information);
            Logger?.Log(LogType.Log, "Delivery Machine", this, "No product for sale");
        }
    }

    private void StartSendingAnimation()
    {
        Sequence sequence = DOTween.Sequence();

        sequence.Append(_flapDoorLeft.DOLocalRotate(new Vector3(120, _flapDoorLeft.localEulerAngles.y, _flapDoorLeft.localEulerAngles.z), 1, RotateMode.Fast));
        sequence.Join(_flapDoorRight.DOLocalRotate(new Vector3(-120, _flapDoorRight.localEulerAngles.y, _flapDoorRight.localEulerAngles.z), 1, RotateMode.Fast));
        // CreateBalloon runs after both flaps have opened over 1 second.
        sequence.AppendCallback(() => { CreateBalloon(); });
        sequence.AppendInterval(6f);
        // The target angles are read from localEulerAngles when the sequence is built, before the
        // flaps move. After the 6-second wait the flaps therefore return to their starting angles.
        sequence.Append(_flapDoorLeft.DOLocalRotate(_flapDoorLeft.localEulerAngles , 0.5f, RotateMode.Fast));
        sequence.Join(_flapDoorRight.DOLocalRotate(_flapDoorRight.localEulerAngles, 0.5f, RotateMode.Fast));
    } 

    private void CreateBalloon()
    {
        Logger?.Log(LogType.Log, "Delivery Machine", this, "Created balloon");
        _createdDeliveryBallon = Instantiate(_deliveryBalloonPrefab, _baloonSpawnPoint.position, Quaternion.identity);
        MyServiceLocator.ConnectObject(_createdDeliveryBallon.transform);
        // Products are hidden and reparented, not destroyed. They stay in _finalProductsInside so
        // the collect callback can sell them.
        foreach (var item in _finalProductsInside)
        {
            item.gameObject.SetActive(false);
            item.transform.SetParent(_createdDeliveryBallon.ProductsHolder);
        }
        _createdDeliveryBallon.StartDelivery(OnZeppelinCollectOrder);
    }

    private void OnZeppelinCollectOrder()
    {
        if (_finalProductsInside != null && _finalProductsInside.Count > 0)
        {
            Summary(_finalProductsInside);
        }

        // The count is read before ClearMachine, so the log shows the number sold.
        Logger?.Log(LogType.Log, "Delivery Machine", this, $"The zeppelin took products: {_finalProductsInside.Count}"); 

        if (_shippingSpot != null)
        {
            _shippingSpot.Detach();
        }

        // _shiping is cleared here, so a save made after collection does not restart a shipment.
        _shiping = false;
        ClearMachine();
    }

    private void ClearMachine()
    {
        _inUse = false;
        _finalProductsInside.Clear();
    }
    
    private void Summary(List<FinalProduct> finalProducts)
    {
        if (finalProducts == null)
        {
            return;
        }
        
        _ordersManager.SellProducts(finalProducts);
    }

    /// <summary>
    /// The answer is written through the ReferenceValue for the caller to read. Doors may open only
    /// while no shipment is running.
    /// </summary>
    public void CheckCanOpenDoor(ReferenceValue<bool> available)
    {
        if (_inUse)
        {
            available.Value = false;
            return;
        }

        available.Value = true;
    }

    public ShippingMachineSaveData CollectData(ShippingMachineSaveData data)
    {
        data.Shipping = _shiping;
        return data;
    }

    public void Initialize(ShippingMachineSaveData save)
    {
        if (save == null)
        {
            return;
        }

        _shiping = save.Shipping;
    }

    private IEnumerator LoadProducts()
    {
        // Two end-of-frame waits delay the check, so products added through AddFinalProduct in the
        // meantime are counted.
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();

        // A restored shipment is restarted through SellProducts, which still applies its door and
        // zeppelin checks.
        if (_finalProductsInside.Count > 0 && _shiping)
        {
            SellProducts();
        }
    }
}
