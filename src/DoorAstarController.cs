using UnityEngine;

/// <summary>
/// Keeps a door's navmesh cut in step with the door: the cut is on while the door stands open and
/// off once it is closed.
/// </summary>
public class DoorAstarController : MonoBehaviour, IServiceLocatorComponent
{
    /// <summary>
    /// The pathfinding navmesh cut of the open door leaf.
    /// </summary>
    [SerializeField] public Behaviour _navmeshCut;

    public ServiceLocator MyServiceLocator { get; set; }

    public void OnOpened()
    {
        if (_navmeshCut != null)
            _navmeshCut.enabled = true;
    }

    public void OnClosed()
    {
        if (_navmeshCut != null)
            _navmeshCut.enabled = false;
    }
}
