/*
 * A scene target that accepts droppable items paired with their pickup actions, keeps their
 * rigidbodies kinematic while attached, and gives each one a slot from an animation container.
 * Picking an attached item up again fires its pickup event, which detaches it through
 * DetachContainer. The GUIDs of attached items are kept in a list that CollectData copies out and
 * Initialize copies back. CustomStart then replays them through TryAttachContainer, so Initialize
 * has to run before CustomStart for restored items to reattach.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using ObbeRelLogger;
using UnityEngine;
using UnityEngine.Events;
using LogType = ObbeRelLogger.LogType;

public class DropItemTarget : MonoBehaviour, IServiceLocatorComponent, IStartable, ILogger
{
    #region Fields

    [ServiceLocatorComponent(true)]
    protected ItemsManager _itemsManager;

    [SerializeField]
    protected List<ItemData> _itemsAllowed = new List<ItemData>();

    [SerializeField]
    protected bool _canAttachMultipleItems = false;

    [SerializeField]
    protected AnimationsContainer _animationsContainer = null;

    /// <summary>
    /// Each entry pairs a droppable, its pickup action and the animation slot it took. Attaching
    /// rejects a second entry that shares either the droppable or the action.
    /// </summary>
    protected HashSet<ItemOnTarget> _items = new HashSet<ItemOnTarget>();

    /// <summary>
    /// Holds GUIDs taken from each attached item's ItemSaveService, with no duplicates added on
    /// attach. This list is the only state written to save data.
    /// </summary>
    private List<string> _attachedItems = new List<string>();

    #endregion


    #region Properties

    [field: ServiceLocatorComponent(true)]
    public ObbeRelLogger.Logger Logger { get; set; } = null;

    public ServiceLocator MyServiceLocator { get; set; }

    public HashSet<ItemOnTarget> Items => _items;
    public bool IsAttachingComplete { get; set; } = false;

    public bool IsItemAttached { get; private set; } = false;
    /// <summary>
    /// With multiple attachment off, one item fills the target: once IsItemAttached is true,
    /// TryAttachContainer refuses until a detach empties the set.
    /// </summary>
    public bool CanItemBeAttached => _canAttachMultipleItems || !IsItemAttached;

    public bool CanAttachMultipleItems => _canAttachMultipleItems;

    #endregion

    /// <summary>
    /// Tests membership in the serialized allow list; TryAttachContainer does not call this itself.
    /// </summary>
    public bool CheckIfCanBeAttached(ItemData data)
    {
        return _itemsAllowed.Contains(data);
    }

    public void CustomStart()
    {
        ((ILogger)this).TryRegisterLogger();

        // Returns after registering the logger, so a disabled target can still log but never
        // restores its saved attachments.
        if (!isActiveAndEnabled)
        {
            return;
        }
        StartCoroutine(AttachLoadedItems());
    }

    /// <summary>
    /// Returns false with no state changed when the target is full, when either argument is null,
    /// or when the droppable or the action is already attached.
    /// </summary>
    public virtual bool TryAttachContainer(IDroppableOnTarget droppableOnTarget, PickupAction pickupAction,
        bool setParent = false)
    {
        if (!CanItemBeAttached)
        {
            return false;
        }
        if (droppableOnTarget == null)
        {
            return false;
        }
        if (pickupAction == null)
        {
            return false;
        }

        if (_items is {Count: > 0} && _items.Any(itemOnTarget => itemOnTarget.Droppable == droppableOnTarget || itemOnTarget.PickupAction == pickupAction))
        {
            return false;
        }

        // The item's next pickup runs DetachContainer with this same action, which is how an
        // attached item gets released.
        pickupAction.OnItemPickup.AddListener(DetachContainer);

        // The slot is chosen before this item is added, so it is the first slot no existing entry
        // holds. It is null when no slot is free or there is no container.
        _items.Add(new ItemOnTarget(droppableOnTarget, pickupAction, GetFirstFreeAnimationTarget()));

        
        // Locking kinematic stops physics from moving the item while it sits on the target;
        // DetachContainer unlocks it in the reverse order.
        if(droppableOnTarget is IRigidbody holdingItemRigidbody)
        {
            holdingItemRigidbody.SetKinematicActive();
            holdingItemRigidbody.LockKinematic();
        }

        // Items without an ItemSaveService still attach, but they are not restored after a load.
        if (pickupAction.MyServiceLocator.TryGetServiceLocatorComponent(out ItemSaveService saveComponent)
            && !_attachedItems.Contains(saveComponent.GUID))
        {
            _attachedItems.Add(saveComponent.GUID);
        }

        IsItemAttached = _items.Count > 0;

        Logger?.Log(LogType.Log, nameof(DropItemTarget), this, $"{droppableOnTarget} attached to {this} ({transform.parent.name})");

        return true;
    }

    protected virtual void DetachContainer(PickupAction pickupAction)
    {
        if (pickupAction == null)
        {
            return;
        }

        if (!IsItemAttached)
        {
            return;
        }

        if (_items.Count <= 0)
        {
            return;
        }

        // Finds the entry by action reference, so an action that was never attached here makes the
        // call return without changes.
        var target = _items.FirstOrDefault(itemOnTarget => itemOnTarget.PickupAction == pickupAction);
        if (target == null)
        {
            return;
        }

        if (target.Droppable is IRigidbody holdingItemRigidbody)
        {
            holdingItemRigidbody.UnlockKinematic();
            holdingItemRigidbody.SetKinematicInactive();
        }

        if (target.PickupAction != null)
        {
            // Clears every listener on the item's pickup event, including any added elsewhere.
            target.PickupAction.OnItemPickup.RemoveAllListeners();
        }

        if (pickupAction.MyServiceLocator.TryGetServiceLocatorComponent(out ItemSaveService saveComponent))
        {
            _attachedItems.Remove(saveComponent.GUID);
        }

        Logger?.Log(LogType.Log, nameof(DropItemTarget), this, $"{target} removed from {this} ({transform.parent.name})");

        // The entry is removed last, so it is still in the set while the log message is built.
        // IsItemAttached is recomputed afterwards, so a target holding several items stays
        // attached until the last one goes.
        _items.Remove(target);

        IsItemAttached = _items.Count > 0;
    }

    /// <summary>
    /// Returns the transform of the slot the item got at attach time. It falls back to the first
    /// slot when there are no items, the item is not found, or its slot is null. For example, with
    /// A on slot 0 and B on slot 1, asking for B skips slot 0 and returns slot 1's target.
    /// </summary>
    public Transform GetAnimationTarget(IDroppableOnTarget droppableOnTarget)
    {
        if (_animationsContainer == null)
        {
            return null;
        }

        var targetForAnimation = _animationsContainer.TargetForAnimation;
        if (targetForAnimation is null || targetForAnimation.Count <= 0)
        {
            return null;
        }

        if (droppableOnTarget == null)
        {
            return null;
        }

        if (_items is null || _items.Count <= 0)
        {
            return _animationsContainer.TargetForAnimation[0].target;
        }

        foreach (var animationTarget in _animationsContainer.TargetForAnimation)
        {
            var itemOnTarget = _items.FirstOrDefault(item => item.Droppable == droppableOnTarget);
            if (itemOnTarget?.AnimationTarget != animationTarget) continue;
            if (animationTarget != null)
            {
                return animationTarget.target;
            }
        }

        return _animationsContainer.TargetForAnimation[0].target;
    }

    /// <summary>
    /// Scans slots in container order and returns the first one no entry holds. With no items it
    /// takes slot 0; with every slot taken it returns null, which ItemOnTarget then stores.
    /// </summary>
    private TargetsForAnimation GetFirstFreeAnimationTarget()
    {
        if (_animationsContainer == null)
        {
            return null;
        }

        var targetForAnimation = _animationsContainer.TargetForAnimation;
        if (targetForAnimation is null || targetForAnimation.Count <= 0)
        {
            return null;
        }


        if (_items is null || _items.Count <= 0)
        {
            return _animationsContainer.TargetForAnimation[0];
        }

        foreach (var target in _animationsContainer.TargetForAnimation)
        {
            if (_items.All(item => item.AnimationTarget != target))
            {
                return target;
            }
        }

        return null;
    }

    #region Save

    /// <summary>
    /// The coroutine waits for the end of the frame before looking items up by GUID. Reattaching
    /// does not grow the list being iterated, because each GUID is already present and the Contains
    /// check skips the add.
    /// </summary>
    private IEnumerator AttachLoadedItems()
    {
        if(_attachedItems is null || _attachedItems.Count <= 0)
        {
            yield break;
        }
        yield return new WaitForEndOfFrame();
        foreach (var attachedItemGUID in _attachedItems)
        {
            _itemsManager.GetItemByGUID(attachedItemGUID, out var item);
            if (item != null && item.TryGetComponent(out IDroppableOnTarget droppable)
                             && item.TryGetServiceLocatorComponent(out PickupAction pickupAction))
            {
                TryAttachContainer(droppable, pickupAction, true);
            }
        }
    }

    /// <summary>
    /// Copies the list, so later attach or detach calls do not change the collected save data.
    /// </summary>
    public DropItemTargetSaveData CollectData(DropItemTargetSaveData data)
    {
        data.AttachedItems = new List<string>(_attachedItems);
        return data;
    }

    public void Initialize(DropItemTargetSaveData save)
    {
        if (save == null)
        {
            return;
        }

        // Copies the saved GUIDs; a null save leaves the current list untouched.
        _attachedItems = new List<string>(save.AttachedItems);
    }

    #endregion

    /// <summary>
    /// Entry type for _items. It defines no equality, so the HashSet compares entries by reference.
    /// </summary>
    public class ItemOnTarget
    {
        public IDroppableOnTarget Droppable { get; set; } = null;
        public PickupAction PickupAction { get; set; } = null;
        public TargetsForAnimation AnimationTarget { get; set; } = null;

        public ItemOnTarget(IDroppableOnTarget droppable, PickupAction pickupAction, TargetsForAnimation animationTarget)
        {
            Droppable = droppable;
            PickupAction = pickupAction;
            AnimationTarget = animationTarget;
        }
    }
}

/// <summary>
/// DropItemTarget only for type component types
/// </summary>
public class DropItemTarget<T> : DropItemTarget
{
    /// <summary>
    /// Rejects droppables that are not T before any base checks, so an item of the wrong type never
    /// subscribes to the pickup event.
    /// </summary>
    public override bool TryAttachContainer(IDroppableOnTarget droppableOnTarget, PickupAction pickupAction,
        bool setParent = false)
    {
        if (pickupAction == null)
        {
            return false;
        }

        if (droppableOnTarget is not T)
        {
            return false;
        }


        return base.TryAttachContainer(droppableOnTarget, pickupAction);
    }
}
