/*
 * Releases the item held in the player's hand toward a position set by SetupAction. Perform checks
 * that the item is the one in hand and removes it from an AI inventory if the player has one. It
 * then re-enables the item's colliders, unparents it and tweens it, raises OnItemPutDown and
 * finally runs the base action. Physics is switched on only when the jump tween completes.
 */
using DG.Tweening;
using System;
using UnityEngine;

public class PutDownAction : BaseAction
{
    public Action OnItemPutDown;
    private Vector3 _itemPlacingPosition;
    /// <summary>
    /// Tween duration in seconds; SetupAction overwrites it together with the position.
    /// </summary>
    private float _itemPlacingDuration = 1.0f;

    public void SetupAction(Vector3 itemPlacingPosition, float itemPlacingDuration = 1.0f)
    {
        _itemPlacingPosition = itemPlacingPosition;
        _itemPlacingDuration = itemPlacingDuration;
    }

    public override bool Available(ServiceLocator playerServiceLocator, ServiceLocator interactionItem, ServiceLocator itemInHand)
    {
        return true;
    }

    public override void Perform(ServiceLocator playerServiceLocator, ServiceLocator interactionItem, ServiceLocator itemInHand)
    {
        if (itemInHand == null) return;
        if (!playerServiceLocator.TryGetServiceLocatorComponent(out Hand hand, false, true)) return;
        // Only the exact item currently held can be put down; any other caller item is ignored.
        if (itemInHand != hand.ItemInHand) return;

        // Players with an AIInventory also have the item removed from its slot.
        if (playerServiceLocator.TryGetServiceLocatorComponent(out AIInventory aiInventory, true, true))
            aiInventory.RemoveFromSlot(itemInHand);

        // Colliders are restored before the tween so the item can collide once dropped.
        if (itemInHand.TryGetServiceLocatorComponent(out VisualItemService visualItemService, true, true)) EnableItemColliders(visualItemService);

        TryPutDownItem(itemInHand.gameObject, _itemPlacingPosition, _itemPlacingDuration);

        OnItemPutDown?.Invoke();

        base.Perform(playerServiceLocator, interactionItem, itemInHand);
    }

    /// <summary>
    /// Runs as the tween's completion callback, so gravity and dynamic physics start only after the
    /// item has landed; objects without a Rigidbody stay as they are.
    /// </summary>
    private static void PutDownItem(GameObject objectToPutDown)
    {
        Rigidbody rigidbody;
        if (!objectToPutDown.TryGetComponent<Rigidbody>(out rigidbody)) return;

        rigidbody.useGravity = true;
        rigidbody.isKinematic = false;

    }
    private static void TryPutDownItem(GameObject objectToPutDown, Vector3 newItemPlacingPosition, float newItemPlacingDuration)
    {
        Transform itemTransform = objectToPutDown.transform;
        // Unparenting detaches the item from the hand so the tween moves it in world space.
        itemTransform.parent = null;

        if (itemTransform == null) return;

        Vector3 changedVector = objectToPutDown.transform.up;
        itemTransform.DORotate(changedVector, newItemPlacingDuration).SetEase(Ease.InOutSine);
        // One jump of height 0.5 toward the target over the given duration, eased in and out.
        itemTransform.DOJump(newItemPlacingPosition, 0.5f, 1, newItemPlacingDuration).SetEase(Ease.InOutSine).OnComplete(() =>
        {
            PutDownItem(objectToPutDown);
        });
    }
    /// <summary>
    /// Every child collider of the model is enabled and moved to layer 0.
    /// </summary>
    private static void EnableItemColliders(VisualItemService visualItemService)
    {
        foreach (Collider collider in visualItemService.Model.transform.GetComponentsInChildren<Collider>())
        {
            collider.gameObject.layer = 0;
            collider.enabled = true;
        }
    }
}
