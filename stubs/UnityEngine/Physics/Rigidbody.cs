// Stand-in for UnityEngine.Rigidbody (Unity engine): holds the body's settings and velocity; forces change the velocity, nothing is simulated.
using System;

namespace UnityEngine
{
    public enum ForceMode { Force, Acceleration, Impulse, VelocityChange }
    public enum RigidbodyInterpolation { None, Interpolate, Extrapolate }

    [Flags]
    public enum RigidbodyConstraints
    {
        None = 0, FreezePositionX = 2, FreezePositionY = 4, FreezePositionZ = 8, FreezeRotationX = 16, FreezeRotationY = 32, FreezeRotationZ = 64,
        FreezePosition = FreezePositionX | FreezePositionY | FreezePositionZ, FreezeRotation = FreezeRotationX | FreezeRotationY | FreezeRotationZ,
        FreezeAll = FreezePosition | FreezeRotation
    }

    public class Rigidbody : Component
    {
        [SerializeField] private bool _isKinematic;
        [SerializeField] private bool _useGravity = true;
        [SerializeField] private float _mass = 1f;
        [SerializeField] private RigidbodyConstraints _constraints;
        [SerializeField] private RigidbodyInterpolation _interpolation;

        public bool isKinematic { get => _isKinematic; set => _isKinematic = value; }
        public bool useGravity { get => _useGravity; set => _useGravity = value; }
        public float mass { get => _mass; set => _mass = value; }
        public RigidbodyConstraints constraints { get => _constraints; set => _constraints = value; }
        public RigidbodyInterpolation interpolation { get => _interpolation; set => _interpolation = value; }
        public Vector3 velocity { get; set; }
        public Vector3 angularVelocity { get; set; }

        /// <summary>
        /// Velocity changes at once by the mode's amount, whereas Unity adds forces during the next
        /// physics step.
        /// </summary>
        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
            if (_isKinematic) return;
            switch (mode)
            {
                case ForceMode.Force: velocity += force * (Time.fixedDeltaTime / _mass); break;
                case ForceMode.Acceleration: velocity += force * Time.fixedDeltaTime; break;
                case ForceMode.Impulse: velocity += force / _mass; break;
                default: velocity += force; break;
            }
        }

        /// <summary>
        /// The transform moves at once here, whereas Unity applies MovePosition and MoveRotation in
        /// the next physics step.
        /// </summary>
        public void MovePosition(Vector3 position) => transform.position = position;
        public void MoveRotation(Quaternion rotation) => transform.rotation = rotation;
    }
}
