/*
 * Tweens the object to the Euler rotation it has when AnimationTween is called, using local or
 * world angles and the configured ease.
 */
using UnityEngine;
using DG.Tweening;

public class TweenAnimationBackToDefaultRotation : BaseTweenAnimation
{
    public override Tween AnimationTween()
    {
        if (_local)
        {
            return _objectToAnimation.DOLocalRotate(_objectToAnimation.localEulerAngles, _duration)
                .SetEase(_ease);
        }
        return _objectToAnimation.DORotate(_objectToAnimation.rotation.eulerAngles, _duration)
            .SetEase(_ease);
    }
}
