using UnityEngine;

/// <summary>
/// Player variant: picked items go into the quick-access bar, and the selected slot's item is the
/// one in hand.
/// </summary>
public class PickingUpItemControllerForPlayer : PickingUpItemController
{
    [ServiceLocatorComponent(isLocal: true)] [SerializeField] private CharacterHand _hand;
    [ServiceLocatorComponent(isLocal: true)] [SerializeField] private PlayerQuickAccessItemsBar _quickAccessItemBar;

    public PlayerQuickAccessItemsBar QuickAccessItemBar => _quickAccessItemBar;

    protected override void Update()
    {
        OnUpdate(_hand);
    }

    protected override bool TryPickUpItem(ServiceLocator serviceLocator)
    {
        return _quickAccessItemBar != null && _quickAccessItemBar.TryAddItemToContainer(serviceLocator);
    }

    protected override void PickUpItem(ServiceLocator serviceLocator)
    {
        _quickAccessItemBar.RefreshCurrentSlot(serviceLocator);
    }
}
