/*
 * Tweens the object by the offset _value from where it is when built; for example, position
 * (1,0,0) plus (0,2,0) ends at (1,2,0).
 */
using UnityEngine;
using DG.Tweening;

public class TweenAnimationMove : BaseTweenAnimation
{
    [SerializeField]
    private Vector3 _value;
    public override Tween AnimationTween()
    {
        if (_local)
        {
            return _objectToAnimation.DOLocalMove(_objectToAnimation.localPosition + _value, _duration);
        }
        return _objectToAnimation.DOMove(_objectToAnimation.position + _value, _duration);
    }
}
