// Stand-in for AstarPath and Pathfinding.RVO.RVOSquareObstacle (A* Pathfinding Project): the scene's pathfinder, with no graph to scan, and an obstacle that is switched on and off.
using UnityEngine;

public class AstarPath : MonoBehaviour
{
    public static AstarPath active;

    private void Awake() => active = this;
    private void OnDestroy() { if (active == this) active = null; }

    public void Scan() { }
    public void UpdateGraphs(Bounds bounds) { }
}

namespace Pathfinding.RVO
{
    public class RVOSquareObstacle : MonoBehaviour { }
}
