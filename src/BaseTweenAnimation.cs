using DG.Tweening;
using UnityEngine;

/// <summary>
/// One step of a tween sequence: builds its tween on demand and says how the sequence player adds
/// it (after a wait, appended or joined, killing earlier tweens first).
/// </summary>
public abstract class BaseTweenAnimation : MonoBehaviour
{
    [SerializeField] protected Transform _objectToAnimation;
    [SerializeField] protected float _duration = 1f;
    [SerializeField] protected Ease _ease = Ease.Linear;
    /// <summary>
    /// Moves and rotations work in local space when set, in world space otherwise.
    /// </summary>
    [SerializeField] protected bool _local;
    [SerializeField] private bool _waitBefore;
    [SerializeField] private float _waitingTime;
    [SerializeField] private bool _doKill;
    [SerializeField] private bool _append = true;
    [SerializeField] private bool _join;

    public Transform ObjectToAnimation => _objectToAnimation;
    public bool WaitBefore => _waitBefore;
    public float WaitingTime => _waitingTime;
    public bool DoKill => _doKill;
    public bool Append => _append;
    public bool Join => _join;

    /// <summary>
    /// Builds the tween from the object's state at this moment.
    /// </summary>
    public abstract Tween AnimationTween();

    /// <summary>
    /// The transform a caller wants animated, such as the spot a machine keeps for the item;
    /// it replaces the animation's own object.
    /// </summary>
    public void SetTarget(Transform target)
    {
        _objectToAnimation = target;
    }

    public void SetObjectToAnimation(Transform objectToAnimation)
    {
        _objectToAnimation = objectToAnimation;
    }
}
