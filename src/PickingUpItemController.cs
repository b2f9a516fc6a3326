using UnityEngine;

/// <summary>
/// Brings a picked-up item into a hand: StartPickingUpSmoothed takes the item, then each frame
/// OnUpdate moves it toward the hand's held destination; on arrival TryPickUpItem stores it and
/// PickUpItem puts it in the hand. An item that cannot be stored is let go where it is.
/// </summary>
public abstract class PickingUpItemController : MonoBehaviour, IServiceLocatorComponent
{
    /// <summary>
    /// Seconds the item takes to fly into the hand.
    /// </summary>
    [SerializeField, Range(0.01f, 2f)] protected float _smoothingTime = 0.25f;

    protected ServiceLocator _itemServiceLocator;
    protected float _smoothingTimer;
    protected bool _isSmoothing;

    private Vector3 _startPosition;
    private Quaternion _startRotation;

    public ServiceLocator MyServiceLocator { get; set; }

    protected virtual void Update()
    {
    }

    /// <summary>
    /// Starts the flight of the item into the hand. An item still flying in is stored at once
    /// first, so it is never left in the air.
    /// </summary>
    public virtual void StartPickingUpSmoothed(ServiceLocator item)
    {
        if (item == null)
            return;

        if (_isSmoothing && _itemServiceLocator != null && _itemServiceLocator != item)
            FinishPickingUp();

        _itemServiceLocator = item;
        _smoothingTimer = 0;
        _isSmoothing = true;
        item.transform.SetParent(null, true);
    }

    /// <summary>
    /// Moves the item a frame further toward the hand.
    /// </summary>
    protected void OnUpdate(Hand hand)
    {
        if (!_isSmoothing)
            return;
        if (_itemServiceLocator == null)
        {
            _isSmoothing = false;
            return;
        }

        // The flight starts from where the item is on its first frame.
        if (_smoothingTimer <= 0f)
        {
            _startPosition = _itemServiceLocator.transform.position;
            _startRotation = _itemServiceLocator.transform.rotation;
        }

        _smoothingTimer += Time.deltaTime;
        float progress = Mathf.Clamp01(_smoothingTimer / _smoothingTime);
        if (hand != null)
        {
            (Vector3 position, Quaternion rotation, _) = hand.GetHeldDestination(_itemServiceLocator);
            _itemServiceLocator.transform.SetPositionAndRotation(
                Vector3.Lerp(_startPosition, position, progress),
                Quaternion.Slerp(_startRotation, rotation, progress));
        }

        if (progress >= 1f)
            FinishPickingUp();
    }

    private void FinishPickingUp()
    {
        ServiceLocator item = _itemServiceLocator;
        _isSmoothing = false;
        _itemServiceLocator = null;
        if (item == null)
            return;

        if (TryPickUpItem(item))
            PickUpItem(item);
        else
            LetGo(item);
    }

    /// <summary>
    /// Stores the item; false when there is no room for it.
    /// </summary>
    protected abstract bool TryPickUpItem(ServiceLocator serviceLocator);

    /// <summary>
    /// Puts a stored item in the hand.
    /// </summary>
    protected abstract void PickUpItem(ServiceLocator serviceLocator);

    /// <summary>
    /// Gives the item back to physics and marks it no longer picked up.
    /// </summary>
    private static void LetGo(ServiceLocator item)
    {
        if (item.TryGetComponent(out Rigidbody rigidbody))
        {
            rigidbody.isKinematic = false;
            rigidbody.useGravity = true;
        }

        if (item.TryGetServiceLocatorComponent(out ItemInfo itemInfo, false, true))
            itemInfo.ItemPickedUp = false;
    }
}
