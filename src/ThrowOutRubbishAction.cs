/*
 * Throws the held item into a garbage can. Perform checks the hand and the can, then starts a
 * coroutine that opens the lid, removes the item from the holder, waits a short delay and
 * optionally plays tween animations. A finish step then refreshes the can's info text, passes the
 * item object to the can, closes the lid, raises the after-animation event and runs the base
 * action. The action is unavailable while the tutorial manager reports a tutorial.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class ThrowOutRubbishAction : BaseAction
{
    [ServiceLocatorComponent]
    private TutorialManager _tutorialManager;
    [SerializeField]
    private TweenAnimationsContainer _tweenAnimationsContainer;

    [Space(10)]
    public UnityEvent OnUseActionBeforeAnimation;
    [Space(10)]
    public UnityEvent OnUseActionsAfterAnimation;

    /// <summary>
    /// Holds the running lid coroutine so that a repeated Perform can stop it before starting
    /// another one.
    /// </summary>
    private Coroutine _coroutine;

    /// <summary>
    /// Seconds between opening the lid and starting the animations or the finish step.
    /// </summary>
    private float _delay = 0.2f;

    public override bool Available(ServiceLocator playerServiceLocator, ServiceLocator itemInHand, ServiceLocator detectedItem)
    {
        // If there is no tutorial manager, the action stays available.
        if (_tutorialManager != null && _tutorialManager.IsTutorial)
        {
            return false;
        }

        return true;
    }

    public override void Perform(ServiceLocator playerServiceLocator, ServiceLocator itemInInteractionServiceLocator, ServiceLocator itemInHand)
    {
        if(itemInHand == null)
        {
            return;
        }

        if (!itemInInteractionServiceLocator.TryGetServiceLocatorComponent(out GarbageCan garbageCan, true, true))
        {
            return;
        }

        itemInHand.TryGetServiceLocatorComponent(out ItemDataContainer item, true, true);

        if(garbageCan.CheckIsTutorial())
        {
            return;
        }

        // If the earlier coroutine is stopped while it is still in its delay, its finish step
        // never runs.
        if (_coroutine != null)
        {
            StopCoroutine(_coroutine);
        }

        // A shop parcel that is being thrown away is marked as not openable before the coroutine
        // starts.
        if(itemInHand.TryGetServiceLocatorComponent(out ParcelFromShop parcelFromShop, true, true))
        {
            parcelFromShop.CanBeOpened = false;
        }

        _coroutine = StartCoroutine(WaitForCloseLid(itemInInteractionServiceLocator, playerServiceLocator, garbageCan, item, itemInHand));
    }

    private void RemoveItemFromHand(ServiceLocator playerServiceLocator, ServiceLocator itemInHand)
    {
        // The player's selectable container is tried first, and otherwise the holder is treated as
        // an AI inventory.
        if (playerServiceLocator.TryGetServiceLocatorComponent(out SelectableItemsContainer selectableItemsContainer, true, true))
        {
            selectableItemsContainer.RemoveFromCurrentSlot(itemInHand);
        }
        else if (playerServiceLocator.TryGetServiceLocatorComponent(out AIInventory inventory, true, true))
        {
            inventory.RemoveFromSlot(itemInHand);
        }

        if(itemInHand.TryGetServiceLocatorComponent(out VisualItemService visualItemService, true, true))
        {
            ChangeVisualsLayer(visualItemService);
        }
    }

    /// <summary>
    /// Every transform under the visual, including its root, is moved to Unity's built-in Ignore
    /// Raycast layer, so default raycasts skip the discarded item.
    /// </summary>
    private void ChangeVisualsLayer(VisualItemService visualItemService)
    {
        Transform[] transformChildren =
            visualItemService.gameObject.GetComponentsInChildren<Transform>();

        foreach (Transform childTransform in transformChildren)
        {
            childTransform.gameObject.layer = LayerMask.NameToLayer("Ignore Raycast");
        }
    }

    private IEnumerator WaitForCloseLid(ServiceLocator itemInInteractionServiceLocator, ServiceLocator playerServiceLocator, GarbageCan garbageCan, ItemDataContainer item, ServiceLocator itemInHand)
    {
        garbageCan.OpenContainer();

        RemoveItemFromHand(playerServiceLocator, itemInHand);

        yield return new WaitForSeconds(_delay);

        // When no animations are configured, the finish step runs at once. Otherwise it is
        // registered on an event that is passed to the sequence player, together with the target
        // that the can sets for the item's data.
        if (_tweenAnimationsContainer != null && _tweenAnimationsContainer.TweenAnimations.Length > 0)
        {
            itemInInteractionServiceLocator.TryGetServiceLocatorComponent(out TweenAnimationTarget tweenAnimationTarget, true, false);
            UnityEvent tweenAnimationsEvent = new UnityEvent();
            tweenAnimationsEvent.AddListener(TweenAnimationsCallback);
            new TweenAnimationSequencePlayer().PlaySequence(_tweenAnimationsContainer.TweenAnimations, tweenAnimationsEvent, playerServiceLocator, garbageCan.SetAnimationTarget(item.ItemData));
        }
        else
        {
            TweenAnimationsCallback();
        }

        // A local function, so the finish step captures the coroutine's arguments both when it is
        // called directly and when it is called as the event listener.
        void TweenAnimationsCallback()
        {
            if (itemInInteractionServiceLocator.TryGetServiceLocatorComponent(out ShowAdditionalInfo showAdditionalInfo, true, false))
            {
                showAdditionalInfo.UpdateText();
            }

            garbageCan.Use(item.gameObject);

            garbageCan.CloseContainer();
            OnUseActionsAfterAnimation?.Invoke();

            base.Perform(playerServiceLocator, itemInInteractionServiceLocator, itemInHand);
        }
    }
}
