using UnityEngine;

/// <summary>
/// Points to the local player: its locator, where it stands, and what it carries.
/// </summary>
public class PlayerManager : MonoBehaviour, IServiceLocatorComponent
{
    /// <summary>
    /// The local player's locator; the locator this manager sits in when none is set.
    /// </summary>
    [SerializeField] private PlayerServiceLocator _localPlayer;

    private PlayerQuickAccessItemsBar _quickAccessItemsBar;

    public ServiceLocator MyServiceLocator { get; set; }

    public ServiceLocator LocalPlayer => _localPlayer != null ? _localPlayer : MyServiceLocator;

    public Transform PlayerTransform => LocalPlayer != null ? LocalPlayer.transform : null;

    public Vector3 PlayerPosition => PlayerTransform != null ? PlayerTransform.position : Vector3.zero;

    /// <summary>
    /// True when the item is in one of the player's quick-access slots, in hand or not.
    /// </summary>
    public bool IsItemInInventory(ServiceLocator item)
    {
        return TryGetQuickAccessItemsBar(out PlayerQuickAccessItemsBar itemsBar) && itemsBar.HoldsItem(item);
    }

    /// <summary>
    /// True when the player carries any item of this kind.
    /// </summary>
    public bool IsItemInInventory(ItemData itemData)
    {
        return TryGetQuickAccessItemsBar(out PlayerQuickAccessItemsBar itemsBar) && itemsBar.HoldsItem(itemData);
    }

    private bool TryGetQuickAccessItemsBar(out PlayerQuickAccessItemsBar itemsBar)
    {
        if (_quickAccessItemsBar == null && LocalPlayer != null)
            LocalPlayer.TryGetServiceLocatorComponent(out _quickAccessItemsBar, false, true);
        itemsBar = _quickAccessItemsBar;
        return itemsBar != null;
    }
}
