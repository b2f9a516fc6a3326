using UnityEngine;

/// <summary>
/// Follows a hand tool's pose and tells whether all of its check points (e.g. the tip of a
/// spatula) stay inside the bounds of the vessel it works in.
/// </summary>
public class ManualControllerBoundsChecker : MonoBehaviour
{
    [SerializeField] private Transform[] _checkPoints;

    /// <summary>
    /// With no check points set, the checker's own position is tested.
    /// </summary>
    public bool IsInBounds(Collider bounds)
    {
        if (bounds == null)
            return true;

        Bounds area = bounds.bounds;
        if (_checkPoints == null || _checkPoints.Length == 0)
            return area.Contains(transform.position);

        foreach (Transform point in _checkPoints)
        {
            if (point != null && !area.Contains(point.position))
                return false;
        }

        return true;
    }
}
