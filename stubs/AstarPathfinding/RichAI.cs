// Stand-in for Pathfinding.RichAI (A* Pathfinding Project): with no navmesh, a path is the straight line to the destination, walked at maxSpeed with the loop's time.
using System.Collections.Generic;
using UnityEngine;

namespace Pathfinding
{
    public class RichAI : MonoBehaviour
    {
        private static readonly List<RichAI> _agents = new List<RichAI>();

        public float maxSpeed = 1f;
        public float endReachedDistance = 0.2f;
        [SerializeField] private bool _canMove = true;
        [SerializeField] private bool _canSearch = true;

        private Vector3 _destination = new Vector3(float.PositiveInfinity, float.PositiveInfinity, float.PositiveInfinity);
        private Path _path;

        static RichAI() => EngineLoop.AfterUpdate += MoveAgents;

        public bool canMove { get => _canMove; set => _canMove = value; }
        public bool canSearch { get => _canSearch; set => _canSearch = value; }
        public Vector3 destination { get => _destination; set => _destination = value; }
        public Vector3 position => transform.position;
        public Vector3 velocity { get; private set; }
        public bool pathPending => false;
        public bool hasPath => _path != null;
        public float remainingDistance => hasPath ? Vector3.Distance(position, _path.endPoint) : float.PositiveInfinity;
        public bool reachedEndOfPath => hasPath && remainingDistance <= endReachedDistance;

        /// <summary>
        /// Unlike the A* Pathfinding Project, where the Seeker works out a navmesh path over later
        /// frames and pathPending stays true meanwhile, this stub builds a straight-line path at
        /// once and hands it to the Seeker's callback in the same call.
        /// </summary>
        public void SearchPath()
        {
            if (float.IsPositiveInfinity(_destination.x)) return;
            var path = new Path { endPoint = _destination };
            SetPath(path);
            GetComponent<Seeker>()?.pathCallback?.Invoke(path);
        }

        public void SetPath(Path path)
        {
            _path = path;
            if (path == null) velocity = Vector3.zero;
        }

        private void OnEnable() => _agents.Add(this);
        private void OnDisable() { _agents.Remove(this); velocity = Vector3.zero; }

        private static void MoveAgents()
        {
            foreach (RichAI agent in _agents.ToArray())
                if (agent.isActiveAndEnabled) agent.Move(Time.deltaTime);
        }

        private void Move(float dt)
        {
            if (_canSearch && !float.IsPositiveInfinity(_destination.x) && (!hasPath || _path.endPoint != _destination)) SearchPath();
            if (!_canMove || !hasPath || dt <= 0f) { velocity = Vector3.zero; return; }
            Vector3 from = transform.position;
            Vector3 toEnd = _path.endPoint - from;
            float step = maxSpeed * dt;
            Vector3 to = toEnd.magnitude <= step ? _path.endPoint : from + toEnd.normalized * step;
            velocity = (to - from) / dt;
            transform.position = to;
            Vector3 heading = new Vector3(velocity.x, 0f, velocity.z);
            if (heading.sqrMagnitude > 1e-6f) transform.rotation = Quaternion.LookRotation(heading);
        }
    }
}
