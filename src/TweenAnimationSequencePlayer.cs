using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Builds one DOTween sequence from an array of animations. An entry with neither Append nor Join
/// adds only its optional wait.
/// </summary>
public class TweenAnimationSequencePlayer
{
    private Transform _transformToAnimate;

    public void SetTransformToAnimate(Transform transform)
    {
        _transformToAnimate = transform;
    }

    /// <summary>
    /// Plays the animation sequence
    /// </summary>
    /// <param name="caller">Script that calls this method. If the script is a PlayerComponent</param>
    /// <param name="target">Target transform of the animation</param>
    public void PlaySequence(BaseTweenAnimation[] tweenAnimations, UnityEvent onEndAnimation = null, ServiceLocator caller = null, Transform target = null)
    {
        // try turning the caller into a playerservicelocator 
        PlayerServiceLocator playerServiceLocator = caller as PlayerServiceLocator;

        // if it was a player, block the player input until the animation is done
        if (playerServiceLocator != null)
        {
            // try getting the player input blocker of the caller
            if (playerServiceLocator.TryGetServiceLocatorComponent(out PlayerInputBlocker blocker))
            {
                // lock the input
                InputBlockerSettings settings = new(this);
                // The settings carry this player as owner, which matches the TryUnblock(this)
                // added below, so only this lock is released.
                blocker.Block(settings);

                // when animation ends, remove the input lock
                if (onEndAnimation == null)
                {
                    // Created so that the unlock listener has an event to attach to even when the
                    // caller passes none.
                    onEndAnimation = new UnityEvent();
                }
                onEndAnimation?.AddListener(() => { blocker.TryUnblock(this); });
            }
        }

        // DOTween sequences autoplay by default, so building the sequence is enough to start it.
        Sequence sequence = DOTween.Sequence();

        for (int i = 0; i < tweenAnimations.Length; i++)
        {
            if (target != null)
            {
                tweenAnimations[i].SetTarget(target);
            }
            // Only fills an empty object, so an animation's own object always takes priority over
            // the player's transform.
            if (tweenAnimations[i].ObjectToAnimation == null)
            {
                if (_transformToAnimate != null)
                {
                    tweenAnimations[i].SetObjectToAnimation(_transformToAnimate);
                }
            }

            // Animations still without an object are skipped entirely, including their wait.
            if (tweenAnimations[i].ObjectToAnimation == null)
            {
                // do nothing
            }
            else
            {
                // wait before the animation if neccessary
                if (tweenAnimations[i].WaitBefore)
                {
                    sequence.AppendInterval(tweenAnimations[i].WaitingTime);
                }
                // if neccesary, kill any tween active on the ojetc before this animation
                if (tweenAnimations[i].ObjectToAnimation != null && tweenAnimations[i].DoKill)
                {
                    // This kill runs while the sequence is being built, not when the sequence
                    // reaches this tween. Passing false leaves the killed tweens where they
                    // stopped.
                    tweenAnimations[i].ObjectToAnimation.DOKill(false);
                }

                /* if not last animation, wait for the tween to end, then play again
                 * if last animation, wait for the tween to end, send a signal that we are done. */
                if (i != tweenAnimations.Length-1)
                {
                    // Apped the tween to the sequence
                    if (tweenAnimations[i].Append)
                    {
                        sequence.Append(tweenAnimations[i].AnimationTween());
                    }
                    // Joint the tween 
                    else if (tweenAnimations[i].Join)
                    {
                        sequence.Join(tweenAnimations[i].AnimationTween());
                    }
                }
                // isLast
                else
                {
                    // Apped the tween to the sequence and calls the end animation method
                    if (tweenAnimations[i].Append)
                    {
                        sequence.Append(tweenAnimations[i].AnimationTween()).OnComplete(() => 
                        { onEndAnimation?.Invoke(); });
                    }
                    // Joint the tween and calls the end animation method
                    else if (tweenAnimations[i].Join)
                    {
                        sequence.Join(tweenAnimations[i].AnimationTween()).OnComplete(() =>
                        { onEndAnimation?.Invoke(); });
                    }
                }
            }
        }

        // always signal the end of the sequence, whatever the last entry added
        sequence.OnComplete(() => { onEndAnimation?.Invoke(); });
    }
}
