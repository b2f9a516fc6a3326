using UnityEngine;

/// <summary>
/// Holds one item where its owner carries it. An empty hand answers with its own item, the
/// empty hand (ItemData EmptyHand), so actions are read between it and what is looked at like
/// with any other item in hand.
/// </summary>
public class Hand : MonoBehaviour, IServiceLocatorComponent, IAwake
{
    /// <summary>
    /// The transform held items follow.
    /// </summary>
    [SerializeField] protected Transform _camera;
    /// <summary>
    /// The empty hand's item; the hand's own locator when none is set.
    /// </summary>
    [SerializeField] private ServiceLocator _emptyHand;

    private ServiceLocator _heldItem;

    public ServiceLocator MyServiceLocator { get; set; }

    public ServiceLocator ItemInHand => IsHandEmpty ? _emptyHand : _heldItem;

    /// <summary>
    /// A held item that was destroyed leaves the hand empty.
    /// </summary>
    public bool IsHandEmpty => _heldItem == null;

    public virtual void CustomAwake()
    {
        if (_emptyHand == null)
            _emptyHand = GetComponent<ServiceLocator>();
        if (_camera == null)
            _camera = transform;
    }

    public virtual void OnDestroy()
    {
    }

    /// <summary>
    /// Where the item is carried in the world: position, rotation and the transform it follows.
    /// </summary>
    public virtual (Vector3 holdingPosition, Quaternion holdingRotation, Transform parentTransform) GetHeldDestination(ServiceLocator item)
    {
        return (_camera.position, _camera.rotation, _camera);
    }

    /// <summary>
    /// Where the item is carried relative to the transform it follows.
    /// </summary>
    public virtual (Vector3 holdingPosition, Quaternion holdingRotation, Transform parentTransform) GetLocalHandDestination(ServiceLocator item)
    {
        return (Vector3.zero, Quaternion.identity, _camera);
    }

    /// <summary>
    /// Shows the item that is now in the hand's slot: it is held, or with null (or the empty
    /// hand itself) the hand lets go of what it held, leaving the item where it is.
    /// </summary>
    protected void OnItemInSlotRefresh(ServiceLocator item)
    {
        if (item == null || item == _emptyHand)
            ReleaseItem();
        else
            HoldItem(item);
    }

    /// <summary>
    /// The item follows the hand: it is parented to the hand's destination and put on the
    /// "Hand" layer, so looking around does not hit it.
    /// </summary>
    public void HoldItem(ServiceLocator item)
    {
        if (item == null)
            return;

        _heldItem = item;
        (Vector3 localPosition, Quaternion localRotation, Transform parent) = GetLocalHandDestination(item);
        item.transform.SetParent(parent, false);
        item.transform.SetLocalPositionAndRotation(localPosition, localRotation);
        SetLayer(item, LayerMask.NameToLayer("Hand"));
    }

    /// <summary>
    /// Only the hand's reference is cleared; whoever takes the item places it.
    /// </summary>
    public void ReleaseItem()
    {
        _heldItem = null;
    }

    private static void SetLayer(ServiceLocator item, int layer)
    {
        Transform root = item.TryGetServiceLocatorComponent(out VisualItemService visual, false, true) ? visual.transform : item.transform;
        foreach (Transform child in root.GetComponentsInChildren<Transform>(true))
            child.gameObject.layer = layer;
    }
}
