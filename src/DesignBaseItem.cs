/*
 * Holds a design base's content transform, material renderer and grid points, and snaps an object
 * to the grid point nearest it horizontally while keeping the object's own height.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Class that contains design base.
/// </summary>
public class DesignBaseItem : MonoBehaviour, IServiceLocatorComponent
{
    [SerializeField] private Transform _content = default;
    [SerializeField] private MeshRenderer _materialRenderer = default;
    [SerializeField] private Transform[] _grid = default;

    #region IServiceLocatorComponent
    public ServiceLocator MyServiceLocator { get; set; }
    #endregion

    public Transform Content { get { return _content; } }
    public MeshRenderer MaterialRenderer { get { return _materialRenderer; } }

    /// <summary>
    /// Get the closed grid point for object.
    /// </summary>
    public Vector3 GetClosedGridPoint(Transform objectToSnap)
    {
        // With no grid points the result is the world origin, not the object's own position.
        if (_grid == null || _grid.Length == 0)
        {
            return Vector3.zero;
        }

        List<Transform> effectors = new List<Transform>(_grid);
        // A copy is sorted by distance from the object, so the first entry is the nearest point,
        // and ties keep array order.
        effectors = effectors.OrderBy(point => Vector3.Distance(objectToSnap.position, point.position)).ToList();

        // Only x and z come from the grid point, e.g. point (2,0,3) and object at (1.8,5,3.1) give
        // (2,5,3).
        return new Vector3(effectors[0].position.x, objectToSnap.position.y, effectors[0].position.z);
    }
}
