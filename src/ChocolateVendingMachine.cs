/*
 * Keeps the machine's list of priced products and links each entry to a drop target on an unlocked
 * shelf so that its price board shows the selected price. The door events are wired to the
 * customer controller: closing the doors starts the customer cycle and opening them stops it.
 * Interaction is refused while that controller reports a sale in progress. When a product is
 * removed as sold, its drop target is detached, its object is destroyed and a running sold count
 * is reported to stats. The sold count is also written to and read back from save data.
 */
using System.Collections.Generic;
using System.Linq;
using I2.Loc;
using UnityEngine;
using UnityEngine.Events;

public class ChocolateVendingMachine : Machine, IPlayAudio
{
    /// <summary>
    /// Holds one entry per FinalProduct, because AddFinalProductWithPrice removes any existing
    /// entry for the same product before adding. The customer controller reads this list to decide
    /// what can be bought.
    /// </summary>
    public List<FinalProductWithPrice> FinalProductsWithPrice { get; } = new();

    [ServiceLocatorComponent] private FundsManager _fundsManager;

    /// <summary>
    /// Only unlocked shelves count toward UnlockedShelvesCount, IsSelling and ActiveDropTargets.
    /// </summary>
    [SerializeField] private List<ChocolateVendingMachineShelf> _shelves;
    [SerializeField] private Unlockable _billboard;

    [Header("Audio")]
    [SerializeField] private AudioPlayer _audioPlayerShelfRotation;
    [SerializeField] private AudioSource _audioSourceShelfRotation;
    [SerializeField] private AudioStorage _audioStorageShelfRotation;

    [Header("Stats")]
    [SerializeField] private ActionStat _soldChocolatesAchievement;

    [Header("UI")]
    [SerializeField] private VendingMachineUI _selectUI;
    /// <summary>
    /// Blocks the player while the price window is open; its UnblockPlayer is handed to the window
    /// as the close callback.
    /// </summary>
    private BlockingWindowOpener<VendingMachineUI> _windowOpener = new();

    [Header("Configurations")]
    [SerializeField] private float _minMaxMultiplier;

    [Header("Door")]
    [SerializeField] private ChocolateVendingMachineCustomerController _customerController;
    [SerializeField] private DoorInfo _vendingMachineDoor;
    /// <summary>
    /// Incremented once for each product removed as sold, sent as the stat value, and kept through
    /// CollectData and Initialize.
    /// </summary>
    private int _soldChocolates;

    public int UnlockedShelvesCount => _shelves.Count(shelf => shelf.IsUnlocked);
    /// <summary>
    /// The billboard counts only when it is assigned, unlocked, and its component is active and
    /// enabled.
    /// </summary>
    public bool IsBillboardUnlocked => _billboard != null && _billboard.IsUnlocked && _billboard.isActiveAndEnabled;
    public DoorInfo Door => _vendingMachineDoor;

    public bool IsSelling
    {
        get
        {
            // Without shelves, without an unlocked shelf, or without a controller, this reports
            // false; otherwise it passes the controller's state through.
            if (_shelves is { Count: > 0 } && _shelves.Any(shelf => shelf.IsUnlocked) && _customerController != null)
            {
                return _customerController.IsSelling;
            }

            return false;
        }
    }

    /// <summary>
    /// Builds a new list on every access, so each read walks the shelves again.
    /// </summary>
    public List<FinalProductDropItemTarget> ActiveDropTargets =>
        _shelves.Where(shelf => shelf.IsUnlocked).SelectMany(shelf => shelf.DropTargets).ToList();
    public float MinMaxMultiplier => _minMaxMultiplier;

    public override void CustomAwake()
    {
        base.CustomAwake();

        // If either reference is missing, the door events are not wired and customers are never
        // started from the door.
        if (_vendingMachineDoor == null)
        {
            return;
        }

        if (_customerController == null)
        {
            return;
        }

        _vendingMachineDoor.AllDoorsClosed += _customerController.StartShopping;
        _vendingMachineDoor.AllDoorsOpened += _customerController.StopShopping;
    }

    public void RotateShelves()
    {
        if (_shelves is not { Count: > 0 })
        {
            return;
        }

        // A new rotation is ignored while any shelf is still turning, which keeps the shelves in
        // step and plays the sound once per rotation.
        if (_shelves.Any(shelf => shelf.IsRotating))
        {
            return;
        }

        foreach (var shelf in _shelves)
        {
            shelf.RotateShelf();
        }

        ((IPlayAudio)this).PlayAudio(_audioPlayerShelfRotation, _audioSourceShelfRotation, _audioStorageShelfRotation);
    }

    public override bool CanBeInteractedWith(out HashSet<FailureReason> failureReasons, ServiceLocator caller = null,
        ServiceLocator itemInHand = null, ServiceLocator itemInInteraction = null)
    {
        // The base call fills failureReasons and its return value is ignored; the result is true
        // only when no reason, including IsWorking, was added.
        base.CanBeInteractedWith(out failureReasons, caller, itemInHand, itemInInteraction);

        if (IsSelling)
        {
            failureReasons.Add(FailureReason.IsWorking);
        }

        return failureReasons.Count == 0;
    }

    public void OnPriceSelectorUse(FinalProduct finalProduct)
    {
        if (_windowOpener == null)
        {
            return;
        }

        if (finalProduct == null)
        {
            return;
        }

        // The opener may hand back no window, in which case nothing is initialized.
        _windowOpener.OnOpenWindow(_selectUI, out var window);

        if (window == null)
        {
            return;
        }

        window.Initialize(_windowOpener.UnblockPlayer, finalProduct, this);
    }

    public void AddFinalProductWithPrice(FinalProduct finalProduct, int suggestedPrice, int selectedPrice)
    {
        // Removing first turns this into a replace. The new entry stays in the list even if no
        // drop target matches, but in that case the price is not pushed to the product or to a
        // board.
        var finalProductWithPrice = new FinalProductWithPrice(finalProduct, suggestedPrice, selectedPrice);

        RemoveFinalProductWithPrice(finalProduct);

        FinalProductsWithPrice.Add(finalProductWithPrice);


        if (ActiveDropTargets is not { Count: > 0 })
        {
            return;
        }

        var finalProductDropItemTarget =
            ActiveDropTargets.FirstOrDefault(dropTarget => dropTarget.FinalProduct == finalProduct);

        if (finalProductDropItemTarget == null)
        {
            return;
        }

        finalProduct.SelectedPrice = selectedPrice;

        finalProductWithPrice.DropTarget = finalProductDropItemTarget;

        finalProductDropItemTarget.SetPriceBoard(selectedPrice);
    }

    public void AddFinalProductWithPrice(FinalProduct finalProduct)
    {
        if (finalProduct == null)
        {
            return;
        }

        // The suggested price comes from the funds manager; the selected price is whatever the
        // product already carries.
        var suggestedPrice = _fundsManager.ProductPricing(finalProduct, true, false);
        var selectedPrice = finalProduct.SelectedPrice;

        AddFinalProductWithPrice(finalProduct, suggestedPrice, selectedPrice);
    }

    public void RemoveFinalProductsWithPrice(List<FinalProductWithPrice> finalProducts, bool isSelling = false)
    {
        if (FinalProductsWithPrice is not { Count: > 0 })
        {
            return;
        }

        if (finalProducts is not { Count: > 0 })
        {
            return;
        }

        // Each entry is removed through its product, so each one is matched by product and not by
        // entry identity.
        foreach (var finalProduct in finalProducts)
        {
            RemoveFinalProductWithPrice(finalProduct.FinalProduct, isSelling);
        }
    }

    public void RemoveFinalProductWithPrice(FinalProduct finalProduct, bool isSelling = false)
    {
        if (FinalProductsWithPrice is not { Count: > 0 })
        {
            return;
        }

        var finalProductWithPrice =
            FinalProductsWithPrice.FirstOrDefault(finalProductWithPrice =>
                finalProductWithPrice.FinalProduct == finalProduct);

        if (finalProductWithPrice == null)
        {
            return;
        }

        FinalProductsWithPrice.Remove(finalProductWithPrice);

        // A plain removal stops here. A sale goes on to detach the drop target, destroy the
        // product's object and report the new sold count.
        if (!isSelling)
        {
            return;
        }

        finalProductWithPrice.DropTarget.Detach();

        Destroy(finalProductWithPrice.FinalProduct.gameObject);

        _soldChocolates++;

        var soldChocolatesStatData = new IntActionStatData(_soldChocolates);

        _statsManager.AddStat(_soldChocolatesAchievement, soldChocolatesStatData);
    }

    public VendingMachineSaveData CollectData(VendingMachineSaveData data)
    {
        // Writes both the sold count and IsWorking, while Initialize restores only the sold count.
        data.SoldChocolates = _soldChocolates;

        data.IsWorking = IsWorking;

        return data;
    }

    public void Initialize(VendingMachineSaveData save)
    {
        // A null save leaves the current count unchanged.
        if (save == null)
        {
            return;
        }

        _soldChocolates = save.SoldChocolates;
    }
}
