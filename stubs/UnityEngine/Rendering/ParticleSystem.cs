// Stand-in for UnityEngine.ParticleSystem (Unity engine): play state and the module settings the game writes; no particles are simulated.
using System;

namespace UnityEngine
{
    public enum ParticleSystemShapeType { Sphere, Hemisphere, Cone, Box, Mesh, ConeVolume, Circle, SingleSidedEdge, MeshRenderer, SkinnedMeshRenderer, BoxShell, BoxEdge, Donut, Rectangle }

    public class ParticleSystem : Component
    {
        [Serializable]
        public struct MinMaxCurve
        {
            /// <summary>
            /// Only a constant is held, whereas Unity's MinMaxCurve also has modes, curves and a
            /// random range between two constants.
            /// </summary>
            public float constant;
            public MinMaxCurve(float constant) => this.constant = constant;
            public static implicit operator MinMaxCurve(float constant) => new MinMaxCurve(constant);
        }

        public struct MainModule
        {
            private readonly ParticleSystem _s;
            internal MainModule(ParticleSystem s) => _s = s;
            public float duration { get => _s._duration; set => _s._duration = value; }
            public bool loop { get => _s._loop; set => _s._loop = value; }
            public MinMaxCurve startLifetime { get => _s._startLifetime; set => _s._startLifetime = value; }
            public MinMaxCurve startSpeed { get => _s._startSpeed; set => _s._startSpeed = value; }
            public MinMaxCurve startSize { get => _s._startSize; set => _s._startSize = value; }
        }

        public struct EmissionModule
        {
            private readonly ParticleSystem _s;
            internal EmissionModule(ParticleSystem s) => _s = s;
            public bool enabled { get => _s._emissionEnabled; set => _s._emissionEnabled = value; }
            public MinMaxCurve rateOverTime { get => _s._rateOverTime; set => _s._rateOverTime = value; }
        }

        public struct ShapeModule
        {
            private readonly ParticleSystem _s;
            internal ShapeModule(ParticleSystem s) => _s = s;
            public ParticleSystemShapeType shapeType { get => _s._shapeType; set => _s._shapeType = value; }
            public Vector3 scale { get => _s._shapeScale; set => _s._shapeScale = value; }
        }

        public struct VelocityOverLifetimeModule
        {
            private readonly ParticleSystem _s;
            internal VelocityOverLifetimeModule(ParticleSystem s) => _s = s;
            public MinMaxCurve speedModifier { get => _s._speedModifier; set => _s._speedModifier = value; }
        }

        [SerializeField] private float _duration = 5f;
        [SerializeField] private bool _loop = true;
        [SerializeField] private MinMaxCurve _startLifetime = 5f, _startSpeed = 5f, _startSize = 1f;
        [SerializeField] private bool _emissionEnabled = true;
        [SerializeField] private MinMaxCurve _rateOverTime = 10f;
        [SerializeField] private ParticleSystemShapeType _shapeType = ParticleSystemShapeType.Cone;
        [SerializeField] private Vector3 _shapeScale = Vector3.one;
        [SerializeField] private MinMaxCurve _speedModifier = 1f;
        private bool _playing;
        private float _startedAt;

        public MainModule main => new MainModule(this);
        public EmissionModule emission => new EmissionModule(this);
        public ShapeModule shape => new ShapeModule(this);
        public VelocityOverLifetimeModule velocityOverLifetime => new VelocityOverLifetimeModule(this);
        public bool isPlaying => _playing && (_loop || Time.time < _startedAt + _duration);

        public void Play(bool withChildren = true)
        {
            foreach (ParticleSystem s in Family(withChildren)) { s._playing = true; s._startedAt = Time.time; }
        }
        public void Stop(bool withChildren = true)
        {
            foreach (ParticleSystem s in Family(withChildren)) s._playing = false;
        }
        private ParticleSystem[] Family(bool withChildren) => withChildren ? GetComponentsInChildren<ParticleSystem>(true) : new[] { this };
    }
}
