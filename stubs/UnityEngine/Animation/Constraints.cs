// Stand-in for UnityEngine.Animations' AimConstraint and ConstraintSource (Unity engine): hold the sources the game adds.
using System.Collections.Generic;

namespace UnityEngine.Animations
{
    public struct ConstraintSource
    {
        public Transform sourceTransform { get; set; }
        public float weight { get; set; }
    }

    public class AimConstraint : Behaviour
    {
        [SerializeField] private List<ConstraintSource> _sources = new List<ConstraintSource>();
        public int sourceCount => _sources.Count;
        public int AddSource(ConstraintSource source) { _sources.Add(source); return _sources.Count - 1; }
        public ConstraintSource GetSource(int index) => _sources[index];
    }
}
