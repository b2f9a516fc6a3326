/*
 * Moves an assigned transform through a list of points, one after another, with DOTween, then
 * fires OnEndMoving. StartMove restarts the sequence coroutine, which starts each tween and waits
 * for its arrival time plus the dwell time before starting the next. SetObjectToMove must be
 * called first, because Move uses the transform unchecked.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using DG.Tweening;

public class MoveToPointAnimation : MonoBehaviour
{
    [SerializeField] UnityEvent OnEndMoving;

    [SerializeField] List<PointToMove> _pointsToMove = new List<PointToMove>();

    private Transform _objectToMove;

    private Coroutine _moveStepCoroutine;

    public void SetObjectToMove(Transform objectToMove)
    {
        _objectToMove = objectToMove;
    }

    public void StartMove()
    {
        // A new call starts again at the first point, and the earlier coroutine is stopped so two
        // sequences cannot interleave.
        if (_moveStepCoroutine != null)
        {
            StopCoroutine(_moveStepCoroutine);
        }

        _moveStepCoroutine = StartCoroutine(WaitToMakeNextStep());
    }

    private void Move(int index)
    {
        if (_pointsToMove == null || _pointsToMove.Count <= 0)
        {
            return;
        }

        // Out-of-range indexes are ignored rather than thrown.
        if (index < 0 || index > _pointsToMove.Count -1)
        {
            return;
        }

        // The point's world position is used as a world target, so the parent's offset does not matter.
        _objectToMove.DOMove(_pointsToMove[index].TargetPoint.position, _pointsToMove[index].DurationOfArrivalAtThisPoint).SetEase(_pointsToMove[index].EaseType);
    }

    private IEnumerator WaitToMakeNextStep()
    {
        if (_pointsToMove == null || _pointsToMove.Count <= 0)
        {
            yield break;
        }

        for (int index = 0; index < _pointsToMove.Count; index++)
        {
            Move(index);
            // An arrival time of 2 s and a wait of 0.5 s give 2.5 s before the next point's tween
            // starts.
            yield return new WaitForSeconds(_pointsToMove[index].DurationOfArrivalAtThisPoint + _pointsToMove[index].WaitTimeAtThisPoint);
        }

        OnEndMoving?.Invoke();
    }
}

[System.Serializable]
public class PointToMove
{
    public Transform TargetPoint;
    public float DurationOfArrivalAtThisPoint;
    public Ease EaseType = Ease.Linear;
    public float WaitTimeAtThisPoint;
}
