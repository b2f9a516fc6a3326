using System.Collections.Generic;
using System.Linq;
using BELMETO.VirtualControllers;
using UnityEngine;

/// <summary>
/// The player's quick-access bar: the selected slot's item is the one in hand, the items of the
/// other slots are carried hidden. The player picks a slot by number or steps through them.
/// </summary>
public class PlayerQuickAccessItemsBar : SelectableItemsContainer
{
    [ServiceLocatorComponent(isLocal: true)] private CharacterHand _hand;
    [ServiceLocatorComponent(isLocal: true)] private IVirtualController _controller;
    [ServiceLocatorComponent(isLocal: true)] private InteractableSelector _interactableSelector;

    private bool _isCurrentItemShown = true;
    private readonly HashSet<ServiceLocator> _carriedItems = new();

    private ServiceLocator CurrentItem => CurrentSlot?.StuckItems.LastOrDefault(item => item != null);

    public override void CustomStart()
    {
        base.CustomStart();
        foreach (ItemSlot slot in _slotsList)
            slot.OnItemRemoved += RefreshHand;

        if (_controller != null)
        {
            _controller.OnSelectSlotPerformed += SelectSlot;
            _controller.OnChangeSlotPerformed += ChangeSlot;
        }

        RefreshHand();
    }

    private void OnDestroy()
    {
        foreach (ItemSlot slot in _slotsList)
            slot.OnItemRemoved -= RefreshHand;

        if (_controller != null)
        {
            _controller.OnSelectSlotPerformed -= SelectSlot;
            _controller.OnChangeSlotPerformed -= ChangeSlot;
        }
    }

    public override void SelectSlot(int slotIndex)
    {
        base.SelectSlot(slotIndex);
        RefreshHand();
    }

    /// <summary>
    /// Stepping past the last slot wraps to the first, and back.
    /// </summary>
    private void ChangeSlot(int step)
    {
        if (_slotsList.Count == 0)
            return;
        SelectSlot(((CurrentSlotIndex + step) % _slotsList.Count + _slotsList.Count) % _slotsList.Count);
    }

    public override bool TryAddItemToContainer(ServiceLocator itemToAdd)
    {
        if (!base.TryAddItemToContainer(itemToAdd))
            return false;

        RefreshHand();
        return true;
    }

    /// <summary>
    /// Shows or hides the item in hand, e.g. while the book covers the view; it stays in hand.
    /// </summary>
    public void ToggleItemOnCurrentSlot(bool toggle)
    {
        _isCurrentItemShown = toggle;
        ServiceLocator currentItem = CurrentItem;
        if (currentItem != null)
            currentItem.gameObject.SetActive(toggle);
    }

    /// <summary>
    /// After an item of the bar has changed (e.g. its item data), the hand takes it again and the
    /// actions offered with it are read anew. Items not in the bar are ignored.
    /// </summary>
    public void RefreshCurrentSlot(ServiceLocator item)
    {
        if (!Contains(item))
            return;

        RefreshHand();
        if (_interactableSelector != null)
            _interactableSelector.DetectItems(true);
    }

    public bool HoldsItem(ServiceLocator item)
    {
        return item != null && Contains(item);
    }

    public bool HoldsItem(ItemData itemData)
    {
        return itemData != null && _slotsList.SelectMany(slot => slot.StuckItems).Any(item =>
            item != null && item.TryGetServiceLocatorComponent(out ItemDataContainer container, false, true) && container.ItemData == itemData);
    }

    /// <summary>
    /// The hand holds the selected slot's item, or nothing; the other items are carried hidden.
    /// Items taken out of the bar are shown again and no longer count as picked up.
    /// </summary>
    private void RefreshHand()
    {
        List<ServiceLocator> items = _slotsList.SelectMany(slot => slot.StuckItems).Where(item => item != null).ToList();
        foreach (ServiceLocator takenItem in _carriedItems.Where(item => item != null && !items.Contains(item)).ToList())
        {
            takenItem.gameObject.SetActive(true);
            if (takenItem.TryGetServiceLocatorComponent(out ItemInfo itemInfo, false, true))
                itemInfo.ItemPickedUp = false;
        }

        _carriedItems.Clear();
        _carriedItems.UnionWith(items);

        if (_hand == null)
            return;

        ServiceLocator currentItem = CurrentItem;
        foreach (ServiceLocator item in items.Where(item => item != currentItem))
        {
            (_, _, Transform parent) = _hand.GetLocalHandDestination(item);
            item.transform.SetParent(parent, false);
            item.gameObject.SetActive(false);
        }

        if (currentItem == null)
        {
            _hand.ReleaseItem();
            return;
        }

        currentItem.gameObject.SetActive(_isCurrentItemShown);
        _hand.HoldItem(currentItem);
    }
}
