/*
 * Moves the item held in the player's hand onto a drop target and animates it into place.
 * Available requires the caller to expose a DropItemTarget that accepts the interaction item's
 * data, then lets listeners veto through a shared ReferenceValue<bool>. Perform takes the held
 * item out of its slot and switches its visual layers. It then starts pouring or connects an
 * ingredient to a design controller, attaches droppable containers and picks where to animate.
 * Finally it tweens the item there; when the tween completes the item may be reparented, gets
 * gravity, and the target's IsAttachingComplete flag is set again.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;

public class DropItemOnTargetAction : BaseAction
{
    [ServiceLocatorComponent(true)] private StatsManager _statsManager;
    [SerializeField] private ActionStat _spotStat;
    public UnityEvent OnItemDropped;
    /// <summary>
    /// Listeners receive a value that starts as true and can set it to false to block the action;
    /// the last write wins.
    /// </summary>
    [Space(10)] public UnityEvent<ReferenceValue<bool>> AvailableAction;

    /// <summary>
    /// Raised after the drop tween lands; TryConnectToDesignTable replaces its runtime listeners,
    /// so a design controller's StartUse runs at that moment.
    /// </summary>
    [Space(10)] public UnityEvent OnEndDropAnimation;
    /// <summary>
    /// When true, the item becomes a child of the placing transform once the tween completes;
    /// otherwise it stays at the scene root.
    /// </summary>
    [SerializeField] private bool _reparentItem;
    /// <summary>
    /// Set through SetupAction; when Perform finds no animation target, the value from the previous
    /// call is used.
    /// </summary>
    private Transform _itemPlacingTransform;
    private float _itemPlacingDuration = 1f;

    /// <summary>
    /// Stores where and how long TryPutDownItem animates the item; Perform calls it with a fixed 1
    /// second duration.
    /// </summary>
    public void SetupAction(Transform itemPlacingTransform, float itemPlacingDuration = 1f)
    {
        _itemPlacingTransform = itemPlacingTransform;
        _itemPlacingDuration = itemPlacingDuration;
    }

    /// <summary>
    /// Checks run cheapest-first and any failure returns false before the AvailableAction listeners
    /// are asked.
    /// </summary>
    public override bool Available(ServiceLocator playerServiceLocator, ServiceLocator interactionItem, ServiceLocator caller)
    {
        if (!base.Available(playerServiceLocator, interactionItem, caller))
            return false;
        
        if (interactionItem == null || caller == null)
            return false;

        if (!caller.TryGetServiceLocatorComponent<DropItemTarget>(out DropItemTarget dropItemTarget, false, true))
            return false;

        if (!dropItemTarget.CanItemBeAttached)
            return false;

        if (!interactionItem.TryGetServiceLocatorComponent<ItemDataContainer>(out ItemDataContainer itemDataContainer, false, true))
            return false;
        
        if (!dropItemTarget.CheckIfCanBeAttached(itemDataContainer.ItemData))
            return false;

        // A fresh wrapper per call, so a veto from an earlier check does not carry over.
        ReferenceValue<bool> additionalCheck = new ReferenceValue<bool>(true);
        AvailableAction.Invoke(additionalCheck);
        
        return additionalCheck.Value;
    }

    public override void Perform(ServiceLocator playerServiceLocator, ServiceLocator itemInInteractionServiceLocator, ServiceLocator itemInHand)
    {
        // Proceeds only when the passed item is the one the player's Hand component currently
        // holds.
        if (itemInHand == null) return;
        if (!playerServiceLocator.TryGetServiceLocatorComponent<Hand>(out Hand mHand, false, true)) return;
        if (mHand.ItemInHand != itemInHand) return;

        // The item leaves its inventory slot before animating, so the slot no longer points at an
        // object that is moving away.
        if (playerServiceLocator.TryGetServiceLocatorComponent<SelectableItemsContainer>(out SelectableItemsContainer selectableItems, true, true))
            selectableItems.RemoveFromCurrentSlot(itemInHand);

        if (itemInHand.TryGetServiceLocatorComponent<VisualItemService>(out VisualItemService visualItemService, true, true))
            ChangeVisualsLayer(visualItemService);
            
        // Pourable or design-table handling runs before attaching, so a design connection can
        // rewire OnEndDropAnimation before the tween starts.
        StartUsing(itemInInteractionServiceLocator, itemInHand);
        IDroppableOnTarget droppable;
        AttachDroppable(itemInInteractionServiceLocator, itemInHand, out droppable);

        // dropItemTarget is used to identify if we are connecting with machine or just putting down a product
        itemInInteractionServiceLocator.TryGetServiceLocatorComponent<DropItemTarget>(out DropItemTarget dropItemTarget, true, false);
        // A non-null droppable means AttachDroppable already found a DropItemTarget on the same
        // locator, so dropItemTarget is not null when it is dereferenced here.
        Transform droppableAnimationTarget = droppable != null ? dropItemTarget.GetAnimationTarget(droppable) : null;
        // Falls back to the target's TweenAnimationTarget only when the droppable gives no
        // animation target; a droppable target always takes priority.
        if (droppableAnimationTarget == null &&
            itemInInteractionServiceLocator.TryGetServiceLocatorComponent<TweenAnimationTarget>(out TweenAnimationTarget tweenAnimationTarget, true, false))
            SetupAction(tweenAnimationTarget.MyTransform.transform, 1);

        if (droppableAnimationTarget != null)
            SetupAction(droppableAnimationTarget, 1);

        // The target reports attaching as incomplete for the whole flight; the tween callback sets
        // it back to true after landing.
        SetIsAttachingStateState(dropItemTarget, false);
        TryPutDownItem(itemInHand.gameObject, _itemPlacingTransform, _itemPlacingDuration, onEndDropAnimation: OnEndDropAnimation,
            () =>
            {
                SetIsAttachingStateState(dropItemTarget, true);
            });

        // Fires right away, before the drop animation has finished.
        OnItemDropped?.Invoke();
        ApplySpotStat(itemInHand, itemInInteractionServiceLocator);

        base.Perform(playerServiceLocator, itemInInteractionServiceLocator, itemInHand);
    }

    /// <summary>
    /// Does nothing when the interaction item has no DropItemTarget, which is the plain put-down
    /// case.
    /// </summary>
    private static void SetIsAttachingStateState(DropItemTarget dropItemTarget, bool isAttachingComplete)
    {
        if (dropItemTarget == null)
            return;

        dropItemTarget.IsAttachingComplete = isAttachingComplete;
    }

    /// <summary>
    /// Records which item was placed on which machine; skipped when no stat is configured, no
    /// StatsManager was injected, or either side has no ItemDataContainer.
    /// </summary>
    private void ApplySpotStat(ServiceLocator item, ServiceLocator machine)
    {
        if (_spotStat == null || _statsManager == null)
            return;
        
        if (!item.TryGetServiceLocatorComponent(out ItemDataContainer itemDataContainer, false, true))
            return;
        
        if (!machine.TryGetServiceLocatorComponent(out ItemDataContainer machineItemDataContainer, false, true))
            return;

        // The held item's Guid comes first and the target's Guid second.
        ItemDataOnMachineDataStatData spotStatData = new ItemDataOnMachineDataStatData(itemDataContainer.ItemData.Guid, machineItemDataContainer.ItemData.Guid);
        _statsManager.AddStat(_spotStat, spotStatData);
    }

    /// <summary>
    /// An IPourable target wins; only otherwise is a design controller tried, and that path also
    /// needs an Ingredient on the held item.
    /// </summary>
    private void StartUsing(ServiceLocator itemInInteractionServiceLocator, ServiceLocator itemInHand)
    {
        if (itemInInteractionServiceLocator.TryGetServiceLocatorComponent<IPourable>(out IPourable pourable, true, false))
        {
            pourable.StartUse();
        }
        else if (itemInInteractionServiceLocator.TryGetServiceLocatorComponent<BaseDesignController>(out BaseDesignController baseDesignController, true, true))
        {
            if (itemInHand.TryGetServiceLocatorComponent<Ingredient>(out Ingredient ingredient, true, false))
            {
                TryConnectToDesignTable(baseDesignController, ingredient);
            }
        }
    }

    /// <summary>
    /// The droppable is returned whenever the target accepts attachments and the held item
    /// implements IDroppableOnTarget, even if no PickupAction exists and TryAttachContainer is
    /// never called.
    /// </summary>
    private void AttachDroppable(ServiceLocator itemInInteractionServiceLocator, ServiceLocator itemInHand, out IDroppableOnTarget droppable)
    {
        droppable = null;
        if (itemInInteractionServiceLocator.TryGetServiceLocatorComponent<DropItemTarget>(out DropItemTarget mDropItemTarget, true, false) && mDropItemTarget.CanItemBeAttached)
        {
            if (itemInHand.TryGetServiceLocatorComponent<IDroppableOnTarget>(out droppable, true, false))
            {
                if (itemInHand.TryGetServiceLocatorComponent<PickupAction>(out PickupAction pickupAction, true, false))
                    mDropItemTarget.TryAttachContainer(droppable, pickupAction);
            }
        }
    }

    /// <summary>
    /// After a successful connection, all runtime listeners on OnEndDropAnimation are replaced by
    /// one that starts the design controller; that listener stays until the next successful
    /// connection clears it.
    /// </summary>
    private void TryConnectToDesignTable(BaseDesignController designController, Ingredient ingredient)
    {
        if (designController.TryConnectIngredientToDesignTable(ingredient))
        {
            OnEndDropAnimation.RemoveAllListeners();
            OnEndDropAnimation.AddListener(delegate { designController.StartUse(); });
        }
    }

    /// <summary>
    /// Walks the item's own transform and its active descendants. Each object with
    /// DontChangeLayerOnThisItem keeps its layer, each with DesignLayerOnThisItem goes to "Design
    /// Layer", and every other object goes to "Default". A marker affects only its own object, not
    /// its children.
    /// </summary>
    private void ChangeVisualsLayer(VisualItemService visualItemService)
    {
        Transform[] allChildren = visualItemService.gameObject.GetComponentsInChildren<Transform>();

        foreach (Transform child in allChildren)
        {
            if (child.GetComponent<DontChangeLayerOnThisItem>())
                continue;

            if (child.GetComponent<DesignLayerOnThisItem>())
                child.gameObject.layer = LayerMask.NameToLayer("Design Layer");
            else
                child.gameObject.layer = LayerMask.NameToLayer("Default");
        }
    }

    /// <summary>
    /// Detaches the item to the scene root, then runs a rotation and a single 0.5-unit jump in
    /// parallel over the same duration with InOutSine easing. On completion it reparents, enables
    /// gravity, raises onEndDropAnimation and then the attaching callback, in that order.
    /// </summary>
    private void TryPutDownItem(GameObject objectToPutDown, Transform newItemPlacingPosition, float newItemPlacingDuration, UnityEvent onEndDropAnimation = null, Action setIsAttachingComplete = null)
    {
        Transform itemToPlaceTransform = objectToPutDown.transform;
        itemToPlaceTransform.parent = null;

        if (itemToPlaceTransform == null) return;

        Vector3 itemToPlacingRotation = newItemPlacingPosition.rotation.eulerAngles;

        itemToPlaceTransform.DORotate(itemToPlacingRotation, newItemPlacingDuration).SetEase(Ease.InOutSine);

        itemToPlaceTransform.DOJump(newItemPlacingPosition.position, 0.5f, 1, newItemPlacingDuration).SetEase(Ease.InOutSine).OnComplete(delegate
        {
            SetParent(itemToPlaceTransform, newItemPlacingPosition);
            PutDownItem(objectToPutDown);
            onEndDropAnimation?.Invoke();
            setIsAttachingComplete?.Invoke();
            // Clears the captured callback so a repeated completion cannot mark attaching complete
            // twice.
            setIsAttachingComplete = null;
        });
    }

    private void SetParent(Transform itemToPlaceTransform, Transform newItemPlacingPosition)
    {
        if (!_reparentItem)
            return;

        if (itemToPlaceTransform == null)
            return;
        
        if (newItemPlacingPosition == null)
            return;

        itemToPlaceTransform.parent = newItemPlacingPosition;
    }

    /// <summary>
    /// Only turns gravity on; objects without a Rigidbody are left as they are.
    /// </summary>
    private void PutDownItem(GameObject objectToPutDown)
    {
        if (!objectToPutDown.TryGetComponent(out Rigidbody rb)) return;
        rb.useGravity = true;
    }
}
