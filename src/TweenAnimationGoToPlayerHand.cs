/*
 * Moves the object toward the local player's hand, using a destination the hand computes for this
 * object's service locator.
 */
using UnityEngine;
using DG.Tweening;

public class TweenAnimationGoToPlayerHand : BaseTweenAnimation, IServiceLocatorComponent
{
    [ServiceLocatorComponent(true)]
    private PlayerManager _playerManager;
    public ServiceLocator MyServiceLocator { get; set; }

    public override Tween AnimationTween()
    {
        // Returns null when the local player has no CharacterHand, so callers must accept a null
        // tween.
        if (!_playerManager.LocalPlayer.TryGetServiceLocatorComponent(out CharacterHand hand))
        {
            return null;
        }

        // Local space uses the hand's local destination, world space its held destination; only
        // the position from each tuple is used.
        if(_local)
        {
            (Vector3 handPosition, _, _) = hand.GetLocalHandDestination(MyServiceLocator);
            return _objectToAnimation.DOLocalMove(handPosition, _duration)
                .SetEase(_ease);
        }

        (Vector3 position, _, _) = hand.GetHeldDestination(MyServiceLocator);

        return _objectToAnimation.DOMove(position, _duration)
            .SetEase(_ease);
    }
}
