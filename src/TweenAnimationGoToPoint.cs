/*
 * Tweens the object to the fixed point _value in local or world space; no ease is set, so
 * DOTween's default applies.
 */
using UnityEngine;
using DG.Tweening;

public class TweenAnimationGoToPoint : BaseTweenAnimation
{
    [SerializeField]
    private Vector3 _value;
    public override Tween AnimationTween()
    {
        if (_local)
        {
            return _objectToAnimation.DOLocalMove(_value, _duration);
        }
        return _objectToAnimation.DOMove(_value, _duration);
    }
}
