/*
 * Keeps track of the final product dropped onto a packing surface and applies a chosen packaging
 * layout to it. A successful attach records the product and raises OnAttach, and a detach clears
 * the record. Pack looks for a FinalProduct among the items held on the target and initializes it
 * with the layout. Interaction is refused while the player holds a product that is already
 * packaged.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class PackingArea : DropItemTarget<FinalProduct>, IInteractable
{
    public System.Action OnAttach;
    
    [SerializeField]
    private FinalProduct _finalProductPrefab;

    public FinalProduct FinalProduct { get; private set; }

    public override bool TryAttachContainer(IDroppableOnTarget droppableOnTarget, PickupAction pickupAction, bool setParent = false)
    {
        // The base target must accept the drop first. A second check then rejects anything that is
        // not a FinalProduct, so OnAttach fires only for products.
        if (base.TryAttachContainer(droppableOnTarget, pickupAction) == false) return false;
        
        if (droppableOnTarget as FinalProduct is not FinalProduct attachedProduct) return false;

        FinalProduct = attachedProduct;

        OnAttach?.Invoke();
        return true;
    }

    protected override void DetachContainer(PickupAction pickupAction)
    {
        base.DetachContainer(pickupAction);
        FinalProduct = null;
    }

    public void Pack(PackagingLayoutSaveInfo layout)
    {
        if (layout == null) return;
        if (_items == null || _items.Count <= 0) return;

        // Pack searches the held items instead of reading the FinalProduct property, so it still
        // finds a product even when that property was never set. It also stores the product it
        // finds back into the property.
        var foundProduct = _items.FirstOrDefault(itemOnTarget => itemOnTarget.Droppable is FinalProduct)?.Droppable as FinalProduct;
        if (foundProduct == null) return;

        FinalProduct product = foundProduct;
        
        FinalProduct = product;
        
        product.Initialize(layout);
    }

    public List<FailureReason> IgnoreReasons { get; set; }

    public bool CanBeInteractedWith(
        out HashSet<FailureReason> failureReasons,
        ServiceLocator caller = null, 
        ServiceLocator itemInHand = null, 
        ServiceLocator itemInInteraction = null)
    {
        failureReasons = new HashSet<FailureReason>();

        // A product in hand that is already packaged yields IncorrectIngredients. Any other item,
        // or an empty hand, leaves the set empty, and an empty set means interaction is allowed.
        if (itemInHand != null && itemInHand.TryGetServiceLocatorComponent(out FinalProduct product) && product.IsPackaged == true) 
        {
            failureReasons.Add(FailureReason.IncorrectIngredients);
        }

        return failureReasons.Count == 0;
    }
}
