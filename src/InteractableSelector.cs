using System.Collections.Generic;
using EPOOutline;
using UnityEngine;

/// <summary>
/// What the player looks at: each frame, while the player walks, the nearest item part
/// (ItemDetectable) on the line of sight is selected and outlined, and the player's actions are
/// set up between the item in hand and it. Owners such as the book or a design editor block the
/// selection while they run.
/// </summary>
public class InteractableSelector : MonoBehaviour, IServiceLocatorComponent, IUpdateable
{
    [ServiceLocatorComponent(isLocal: true)] private InteractableDetector _detector;
    [ServiceLocatorComponent(isLocal: true)] private Hand _hand;
    [ServiceLocatorComponent(isLocal: true)] private IAvailableActions _availableActions;
    [ServiceLocatorComponent(isLocal: true)] private PlayerStateMachine _stateMachine;

    private readonly List<object> _blockers = new();
    private ServiceLocator _itemInHand;

    public ServiceLocator MyServiceLocator { get; set; }
    public bool Enabled => enabled;

    public bool Blocked => _blockers.Count > 0;

    /// <summary>
    /// The item looked at, or null.
    /// </summary>
    public ServiceLocator SelectedItem { get; private set; }

    /// <summary>
    /// While the player operates a control or reads, the selection stays as it was.
    /// </summary>
    public void CustomUpdate()
    {
        if (_stateMachine != null && _stateMachine.CurrentState is not PlayerMoveState)
            return;

        DetectItems(false);
    }

    /// <summary>
    /// Blocking clears the selection; each owner's block holds until that owner unblocks.
    /// </summary>
    public void Block(object owner)
    {
        if (!_blockers.Contains(owner))
            _blockers.Add(owner);
        DetectItems(true);
    }

    public void Unblock(object owner)
    {
        _blockers.Remove(owner);
        DetectItems(true);
    }

    /// <summary>
    /// Selects what is looked at now. The actions are set up again when the selection or the
    /// item in hand changed, or always when forced.
    /// </summary>
    public void DetectItems(bool forceRefresh)
    {
        ServiceLocator detectedItem = Blocked ? null : FindLookedAtItem();
        ServiceLocator itemInHand = _hand != null ? _hand.ItemInHand : null;
        bool changed = detectedItem != SelectedItem || itemInHand != _itemInHand;

        if (detectedItem != SelectedItem)
        {
            SetOutline(SelectedItem, false);
            SelectedItem = detectedItem;
            SetOutline(SelectedItem, true);
        }

        _itemInHand = itemInHand;
        if ((changed || forceRefresh) && _availableActions != null)
            _availableActions.SetupActions(itemInHand, detectedItem);
    }

    /// <summary>
    /// The nearest hit that is an item part wins. A solid hit of anything else, a wall for
    /// instance, hides what is behind it; triggers and the player's own parts do not.
    /// </summary>
    private ServiceLocator FindLookedAtItem()
    {
        if (_detector == null)
            return null;

        foreach (RaycastHit hit in _detector.GetDetectedItemsSorted())
        {
            if (hit.collider == null || IsOwnPart(hit.transform))
                continue;

            ItemDetectable detectable = hit.collider.GetComponentInParent<ItemDetectable>();
            if (detectable != null && detectable.MyServiceLocator != null)
                return detectable.MyServiceLocator;

            if (!hit.collider.isTrigger)
                return null;
        }

        return null;
    }

    private bool IsOwnPart(Transform hitTransform)
    {
        return MyServiceLocator != null && hitTransform.IsChildOf(MyServiceLocator.transform);
    }

    private static void SetOutline(ServiceLocator item, bool toggle)
    {
        if (item == null || !item.TryGetServiceLocatorComponent(out VisualItemService visualItem, false, true))
            return;

        if (visualItem.Outlinables.Count == 0)
            visualItem.GetAllOutlinables();
        foreach (Outlinable outlinable in visualItem.Outlinables)
        {
            if (outlinable != null)
                outlinable.enabled = toggle;
        }
    }
}
