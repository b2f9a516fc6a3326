/*
 * A drop target that accepts an icing container and tracks it. It lets the base attach first, then
 * stores the container, sends a notification and raises OnAttachContainer. Detaching clears the
 * stored container before raising OnDetachContainer.
 */
using I2.Loc;
using System;
using UnityEngine;

public class IcingContainerDropTarget : DropItemTarget<IcingContainer>
{
    [ServiceLocatorComponent(true, false)]
    private NotificationsSystem _notificationsSystem;

    public IcingContainer IcingContainer { get; private set; }
    public event Action OnAttachContainer;
    public event Action OnDetachContainer;
    public override bool TryAttachContainer(IDroppableOnTarget droppableOnTarget, PickupAction pickupAction, bool setParent = false)
    {
        if (!base.TryAttachContainer(droppableOnTarget, pickupAction, setParent))
        {
            return false;
        }

        // The property, the notification and the attach event are set only when the dropped item
        // is an IcingContainer.
        IcingContainer icingContainer = droppableOnTarget as IcingContainer;

        if (icingContainer == null)
        {
            return false;
        }

        IcingContainer = icingContainer;
        if (_notificationsSystem != null)
        {
            _notificationsSystem.SendSideNotification(TranslationKeys.IcingContainerConnected, NotificationType.Information);
        }
        OnAttachContainer?.Invoke();
        return true;
    }

    protected override void DetachContainer(PickupAction pickupAction)
    {
        base.DetachContainer(pickupAction);
        // The property is cleared before the event, so handlers see IcingContainer as null.
        IcingContainer = null;
        OnDetachContainer?.Invoke();
        if (_notificationsSystem == null)
        {
            return;
        }
        _notificationsSystem.SendSideNotification(TranslationKeys.IcingContainerDisconnected, NotificationType.Information);
    }
}
