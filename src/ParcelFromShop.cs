/*
 * Holds the items delivered by a shop order and lets the player take them through a blocking
 * window. InitializeParcel or Initialize fills _itemsInParcel from the item database. OpenParcel
 * hands that same list to the created ParcelFromShopUI, and each ParcelItem calls RemoveFromParcel
 * as it is taken, so the window and this component share one list. CanCollect is set on open,
 * cleared on close and briefly cleared by CollectCooldown. CollectData writes the remaining items
 * back as GUIDs for saving.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class ParcelFromShop : MonoBehaviour, IServiceLocatorComponent, IInteractable, IAIUsable
{
    [ServiceLocatorComponent(true)] private WindowManager     _windowManager;
    [ServiceLocatorComponent(true)] private CrosshairManager  _crosshairManager;
    [ServiceLocatorComponent(true)] private PlayerManager     _playerManager;
    [ServiceLocatorComponent(true)] private AIUsableItemsManager _aiUsableItemsManager;

    [SerializeField] private ParcelFromShopUI _parcelUIPrefab;
    [SerializeField] private ItemDataDatabase _itemDataDatabase;
    private                  ParcelFromShopUI _createdParcelUI;
    private                  List<OrderItem>  _orderItems;

    /// <summary>
    /// Holds one entry per ordered unit, so an order line with Amount 3 adds that item three times.
    /// </summary>
    private List<ItemData> _itemsInParcel = new();
    private BlockingWindowOpener<ParcelFromShopUI> _windowOpener = new();

    #region Properties

    public ServiceLocator MyServiceLocator { get; set; }

    public bool CanCollect { get; private set; }

    public bool CanBeOpened { get; set; } = true;

    [field: SerializeField]
    public bool IsControllableByAI { get; set; }

    [field: SerializeField]
    public bool IsUsableByAI { get; set; }

    [field: SerializeField]
    public bool HasAdditionalOperations { get; set; }

    [field: SerializeField]
    public bool ClampRangeToCurrentValue { get; set; }

    [field: SerializeField]
    public List<AdditionalOperation> AdditionalOperations { get; set; }

    public ReferenceValue ValueForAI { get; set; }

    public Action OnDisconnectValue { get; set; }

    public List<FailureReason> IgnoreReasons { get; set; }

    private void Awake()
    {
        RegisterUsableItem();
    }

    private void OnDestroy()
    {
        UnregisterUsableItem();
    }

    private void OnEnable()
    {
        RegisterUsableItem();
    }

    private void OnDisable()
    {
        UnregisterUsableItem();
    }

    #endregion

    public void OpenParcel()
    {
        if (!CanBeOpened)
        {
            return;
        }

        if (_windowOpener == null)
        {
            return;
        }

        // CanCollect is set only after OnOpenWindow produced a window instance; a null result
        // leaves the parcel closed.
        _windowOpener.OnOpenWindow(_parcelUIPrefab, out _createdParcelUI);

        if (_createdParcelUI == null)
        {
            return;
        }

        CanCollect = true;

        // The list passed here is this component's own list, not a copy, so removals through
        // RemoveFromParcel are seen by the window.
        _createdParcelUI.Initialize(OnBack, this, _itemsInParcel);
    }

    /// <summary>
    /// Runs when the window reports closing or when the last item is taken. It releases the player
    /// block and stops further collecting.
    /// </summary>
    private void OnBack()
    {
        _windowOpener.UnblockPlayer();
        
        CanCollect = false;
    }

    public void InitializeParcel(List<OrderItem> orderItems)
    {
        // Copies the caller's list, so later changes to it do not affect this parcel.
        _orderItems = new List<OrderItem>(orderItems);

        foreach (OrderItem orderItem in _orderItems)
        {
            // Each order line adds Amount entries; an Amount of 0 or less adds none, and GUIDs
            // missing from the database are skipped. Entries are appended to any already in the
            // parcel.
            for (int i = 0; i < orderItem.Amount; i++)
            {
                ItemData itemInParcel = _itemDataDatabase.GetEntry(orderItem.ItemDataGuid);

                if (itemInParcel == null)
                {
                    continue;
                }
                
                _itemsInParcel.Add(itemInParcel);
            }
        }

        RegisterUsableItem();
    }

    public void CollectCooldown(float time)
    {
        CanCollect = false;
        // Unity's Invoke calls ResetCollect after the given seconds, setting CanCollect back to
        // true whatever happened in between.
        Invoke(nameof(ResetCollect), time);
    }

    private void ResetCollect()
    {
        CanCollect = true;
    }

    public void RemoveFromParcel(ItemData itemToRemove)
    {
        // Matching is by equality, so with duplicates only the first copy goes: one item per call.
        ItemData itemForRemoving = _itemsInParcel.FirstOrDefault(item => item == itemToRemove);

        if (itemForRemoving == null)
        {
            return;
        }
        
        _itemsInParcel.Remove(itemForRemoving);

        // Taking the last item closes the parcel through OnBack.
        if (_itemsInParcel.Count <= 0)
        {
            OnBack();
        }
    }

    /// <summary>
    /// Reports through the ReferenceValue instead of a return value: true while any item remains.
    /// </summary>
    public void CheckItemsInParcel(ReferenceValue<bool> available)
    {
        if (_itemsInParcel.Count <= 0)
        {
            available.Value = false;
            return;
        }
        
        available.Value = true;
    }

    public ParcelSaveData CollectData(ParcelSaveData data)
    {
        List<string> guids = new List<string>();

        foreach (ItemData itemData in _itemsInParcel)
        {
            guids.Add(itemData.Guid);
        }
        
        // The GUID order follows the current item order, so Initialize restores the same sequence.
        data.ItemsDataGuid = new List<string>(guids);
        
        return data;
    }

    public void Initialize(ParcelSaveData save)
    {
        // A null save leaves the parcel unchanged. Otherwise entries are appended, and unknown
        // GUIDs are skipped.
        if (save == null)
        {
            return;
        }
        
        foreach (string guid in save.ItemsDataGuid)
        {
            ItemData entry = _itemDataDatabase.GetEntry(guid);

            if (entry == null)
            {
                continue;
            }

            _itemsInParcel.Add(entry);
        }

        RegisterUsableItem();
    }

    #region AI

    public void RegisterUsableItem()
    {
        if (_aiUsableItemsManager == null)
        {
            return;
        }

        // Registers only when the manager was injected and the parcel is usable or controllable by
        // AI. Awake, OnEnable, InitializeParcel and Initialize all call this.
        if (!IsUsableByAI && !IsControllableByAI)
        {
            return;
        }

        _aiUsableItemsManager.RegisterItem(this);
    }

    public void UnregisterUsableItem()
    {
        // Unregistering ignores the AI flags and needs only the manager.
        if (_aiUsableItemsManager == null)
        {
            return;
        }
        _aiUsableItemsManager.UnregisterItem(this);
    }

    #endregion

    #region Interactions

    public bool CanBeInteractedWith(out HashSet<FailureReason> failureReasons, ServiceLocator caller = null,
        ServiceLocator itemInHand = null, ServiceLocator itemInInteraction = null)
    {
        failureReasons = new HashSet<FailureReason>();
        
        // Adds InInventory only when all of these hold: the caller has an IAI component,
        // Utilities.IsItemInInventory reports the held item, and that item has ItemData other than
        // EmptyHand. Every other caller passes.
        if (caller != null && caller.TryGetServiceLocatorComponent(out IAI _, true) &&
            Utilities.IsItemInInventory(_playerManager, itemInHand) && itemInHand != null &&
            itemInHand.TryGetServiceLocatorComponent<ItemDataContainer>(out var itemInHandData, true) &&
            itemInHandData.ItemData != null && itemInHandData.ItemData is not EmptyHand)
        {
            failureReasons.Add(FailureReason.InInventory);
        }

        return failureReasons.Count == 0;
    }

    #endregion
}
