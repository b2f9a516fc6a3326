// Stand-in for UnityEngine.CharacterController (Unity engine): Move shifts the transform and stops a fall on the top of a solid collider below.
using System;

namespace UnityEngine
{
    [Flags] public enum CollisionFlags { None = 0, Sides = 1, Above = 2, Below = 4 }

    public class CharacterController : Collider
    {
        [SerializeField] private Vector3 _center;
        [SerializeField] private float _radius = 0.5f;
        [SerializeField] private float _height = 2f;

        public Vector3 center { get => _center; set => _center = value; }
        public float radius { get => _radius; set => _radius = value; }
        public float height { get => _height; set => _height = value; }
        public bool isGrounded { get; private set; }
        internal override Bounds WorldBounds() => WorldBox(_center, CapsuleCollider.CapsuleSize(_radius, _height, 1));

        /// <summary>
        /// Only moves that are not upward are checked, and only against the boxes of colliders
        /// below, so moves sideways or upward pass through anything and Sides or Above is never
        /// returned; Unity's Move stops or slides the capsule at any collider it meets.
        /// </summary>
        public CollisionFlags Move(Vector3 motion)
        {
            Bounds before = WorldBounds();
            transform.position += motion;
            isGrounded = false;
            if (motion.y > 0f) return CollisionFlags.None;
            Bounds after = WorldBounds();
            float? floor = null;
            foreach (Collider c in Physics.Colliders(Physics.AllLayers, QueryTriggerInteraction.Ignore))
            {
                if (c == this || c.gameObject == gameObject) continue;
                Bounds b = c.WorldBounds();
                bool under = b.min.x < after.max.x && b.max.x > after.min.x && b.min.z < after.max.z && b.max.z > after.min.z;
                if (under && b.max.y <= before.min.y + 0.01f && b.max.y >= after.min.y - 0.01f && (floor == null || b.max.y > floor)) floor = b.max.y;
            }
            if (floor == null) return CollisionFlags.None;
            transform.position += new Vector3(0f, Math.Max(0f, floor.Value - after.min.y), 0f);
            isGrounded = true;
            return CollisionFlags.Below;
        }
    }
}
