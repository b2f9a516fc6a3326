// Stand-in for Pathfinding's Seeker, Path and OnPathDelegate (A* Pathfinding Project): the Seeker hands each finished path to its callback.
using UnityEngine;

namespace Pathfinding
{
    public delegate void OnPathDelegate(Path p);

    public class Seeker : MonoBehaviour
    {
        public OnPathDelegate pathCallback;
    }

    public class Path
    {
        internal Vector3 endPoint;
        public bool error { get; }
        public string errorLog { get; } = "";
    }
}
