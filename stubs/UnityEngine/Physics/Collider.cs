// Stand-in for UnityEngine.Collider, BoxCollider, SphereCollider, CapsuleCollider and MeshCollider (Unity engine): each answers as a world axis-aligned box.
using System;

namespace UnityEngine
{
    public class Collider : Component
    {
        [SerializeField] private bool _enabled = true;
        [SerializeField] private bool _isTrigger;

        public Collider() => Physics.Touch();

        public bool enabled { get => _enabled; set => _enabled = value; }
        public bool isTrigger { get => _isTrigger; set => _isTrigger = value; }
        public Rigidbody attachedRigidbody => gameObject == null ? null : GetComponentInParent<Rigidbody>();
        public Bounds bounds => Live ? WorldBounds() : default;
        /// <summary>
        /// Every collider answers as a world axis-aligned box here, a base Collider or MeshCollider
        /// as a unit box scaled by the transform; Unity tests the real sphere, capsule or mesh
        /// shape, so contacts near rounded or rotated edges can differ.
        /// </summary>
        internal virtual Bounds WorldBounds() => WorldBox(Vector3.zero, Vector3.one);
        public Vector3 ClosestPoint(Vector3 position)
        {
            Bounds b = bounds;
            return Vector3.Max(b.min, Vector3.Min(b.max, position));
        }

        internal bool Live => !_destroyed && _enabled && gameObject != null && gameObject.activeInHierarchy;

        // The world axis-aligned box around a local box (centre, size) turned and scaled by the transform.
        internal Bounds WorldBox(Vector3 center, Vector3 size)
        {
            Vector3 e = Vector3.Scale(size * 0.5f, transform.lossyScale);
            Quaternion r = transform.rotation;
            Vector3 ax = r * new Vector3(e.x, 0f, 0f), ay = r * new Vector3(0f, e.y, 0f), az = r * new Vector3(0f, 0f, e.z);
            var extents = new Vector3(Math.Abs(ax.x) + Math.Abs(ay.x) + Math.Abs(az.x), Math.Abs(ax.y) + Math.Abs(ay.y) + Math.Abs(az.y), Math.Abs(ax.z) + Math.Abs(ay.z) + Math.Abs(az.z));
            return new Bounds(transform.TransformPoint(center), extents * 2f);
        }
        internal static float MaxAbs(Vector3 v) => Math.Max(Math.Abs(v.x), Math.Max(Math.Abs(v.y), Math.Abs(v.z)));
    }

    public class BoxCollider : Collider
    {
        [SerializeField] private Vector3 _center;
        [SerializeField] private Vector3 _size = Vector3.one;
        public Vector3 center { get => _center; set => _center = value; }
        public Vector3 size { get => _size; set => _size = value; }
        internal override Bounds WorldBounds() => WorldBox(_center, _size);
    }

    public class SphereCollider : Collider
    {
        [SerializeField] private Vector3 _center;
        [SerializeField] private float _radius = 0.5f;
        public Vector3 center { get => _center; set => _center = value; }
        public float radius { get => _radius; set => _radius = value; }
        internal override Bounds WorldBounds() => new Bounds(transform.TransformPoint(_center), Vector3.one * (2f * _radius * MaxAbs(transform.lossyScale)));
    }

    public class CapsuleCollider : Collider
    {
        [SerializeField] private Vector3 _center;
        [SerializeField] private float _radius = 0.5f;
        [SerializeField] private float _height = 2f;
        [SerializeField] private int _direction = 1;
        public Vector3 center { get => _center; set => _center = value; }
        public float radius { get => _radius; set => _radius = value; }
        public float height { get => _height; set => _height = value; }
        public int direction { get => _direction; set => _direction = value; }
        internal override Bounds WorldBounds() => WorldBox(_center, CapsuleSize(_radius, _height, _direction));
        internal static Vector3 CapsuleSize(float radius, float height, int direction)
        {
            float d = 2f * radius, along = Math.Max(height, d);
            return new Vector3(direction == 0 ? along : d, direction == 1 ? along : d, direction == 2 ? along : d);
        }
    }

    // Answers as a box of the object's scale.
    public class MeshCollider : Collider { }
}
