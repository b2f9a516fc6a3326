/*
 * Animates a container's cap when it is opened or closed: opening twists the cap one turn and then
 * slides it to a target point, while closing slides it back and then twists it the other way. Each
 * request first stops the running animation coroutine, and _isOpen turns repeated open or close
 * requests into no-ops. Containers without a cap ignore every request.
 */
using DG.Tweening;
using System.Collections;
using UnityEngine;

public class OpenCloseIngredientContainer : MonoBehaviour, IOpenable
{
    [SerializeField] private bool _containerWithCap;
    [SerializeField] private Transform _cap;
    [SerializeField] private Transform _targetPoint;
    [SerializeField, Range(0, 30)] private float _movingTime;
    [SerializeField] private bool _twistCap;
    [SerializeField, Range(0, 30)] private float _twistTime;

    private Vector3 _startCapPosition;
    private Vector3 _startObjectPosition;
    private Coroutine _coroutine;
    private bool _isParentChanged;
    private bool _isOpen;
    
    void Start()
    {
        if (!_containerWithCap) return;
        // Recorded once so that closing can slide the cap back to where it began.
        _startCapPosition = _cap.transform.localPosition;
    }

    public void StartUse()
    {
        if (_isOpen)
            return;
        
        if (!_containerWithCap) return;
        // Stopping the coroutine halts only its remaining steps; tweens that have already started
        // keep running.
        if (_coroutine is not null)
        {
            StopCoroutine(_coroutine);
        }
        _coroutine = StartCoroutine(PlayAnimationOnStart());
        // Set only after the cap check, so a capless container never counts as open.
        _isOpen = true;
    }
    
    public void StopUse()
    {
        if (!_isOpen)
            return;
        
        if (!_containerWithCap) return;
        if (_coroutine is not null)
        {
            StopCoroutine(_coroutine);
        }
        _coroutine = StartCoroutine(PlayAnimationOnStop());
        _isOpen = false;
    }
    
    private void Twist(int value)
    {
        if (!_containerWithCap) return;
        if (!_twistCap) return;
        // Rotates by value times 360 degrees on Y relative to the current angle; FastBeyond360
        // lets a full turn play instead of collapsing to no change.
        _cap.transform
            .DOLocalRotate(new Vector3(0, value * 360, 0), _twistTime, RotateMode.FastBeyond360)
            .SetRelative(true)
            .SetEase(Ease.Linear);
    }

    private void MoveToTarget(Vector3 target)
    {
        if (!_containerWithCap) return;
        if (_cap == null) return;
        _cap.DOLocalMove(target, _movingTime).SetEase(Ease.Linear);
    }

    IEnumerator PlayAnimationOnStart()
    {
        Twist(1);
        // Waits for the twist tween's duration so the slide starts after it.
        yield return new WaitForSeconds(_twistTime);
        MoveToTarget(_targetPoint.localPosition);
        yield return new WaitForSeconds(_movingTime);
    }

    IEnumerator PlayAnimationOnStop()
    {
        // Re-parents the cap under this object first if it was moved elsewhere.
        ChangeParent();
        MoveToTarget(_startCapPosition);
        yield return new WaitForSeconds(_movingTime);
        Twist(-1);
        yield return new WaitForSeconds(_twistTime);
    }

    private Vector3 SetPosition()
    {
        _startObjectPosition = gameObject.transform.localPosition;
        if (transform.parent != null)
        {
            _cap.SetParent(transform.parent);
            _isParentChanged = true;
            Vector3 pos = new Vector3(_startObjectPosition.x * -1, _startObjectPosition.y, _startObjectPosition.z);
            _cap.position = pos;
            return pos;
        }

        return _targetPoint.localPosition;
    }

    void ChangeParent()
    {
        if (!_isParentChanged) return;
        _cap.SetParent(this.transform);
    }

    public void OpenContainer()
    {
        StartUse();
    }

    public void CloseContainer()
    {
        StopUse();
    }
}
