// Stand-in for the Unity engine: the base of colliders. Its box, placed by its transform, is what the
// stand-in's physics queries test.
using System;

namespace UnityEngine
{
    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }

        public Rigidbody attachedRigidbody => GetComponentInParent<Rigidbody>();

        /// <summary>
        /// Raycast and bounds treat any collider as a box of LocalSize, and a type that does not
        /// override it is a zero-size box; in Unity each collider type keeps its own shape.
        /// </summary>
        internal virtual Vector3 LocalCenter => Vector3.zero;
        internal virtual Vector3 LocalSize => Vector3.zero;

        internal Vector3 WorldCenter => transform.TransformPoint(LocalCenter);

        internal Vector3[] WorldAxes
        {
            get
            {
                Quaternion rotation = transform.rotation;
                return new[] { rotation * Vector3.right, rotation * Vector3.up, rotation * Vector3.forward };
            }
        }

        internal Vector3 WorldHalfExtents
        {
            get
            {
                Vector3 scale = transform.lossyScale;
                Vector3 size = LocalSize;
                return new Vector3(Math.Abs(size.x * scale.x), Math.Abs(size.y * scale.y), Math.Abs(size.z * scale.z)) * 0.5f;
            }
        }

        /// <summary>
        /// The world axis-aligned box around the collider.
        /// </summary>
        public Bounds bounds
        {
            // A disabled collider still reports its box here, whereas Unity gives an empty Bounds
            // for a disabled collider or an inactive object.
            get
            {
                Vector3[] axes = WorldAxes;
                Vector3 half = WorldHalfExtents;
                var extents = new Vector3();
                for (int i = 0; i < 3; i++)
                {
                    extents[i] = Math.Abs(axes[0][i]) * half.x + Math.Abs(axes[1][i]) * half.y + Math.Abs(axes[2][i]) * half.z;
                }
                return new Bounds { center = WorldCenter, extents = extents };
            }
        }

        /// <summary>
        /// Where a ray starting outside the box enters it, found in the box's own space.
        /// </summary>
        internal bool Raycast(Ray ray, out float distance, out Vector3 normal)
        {
            distance = 0f;
            normal = Vector3.zero;
            Vector3 origin = transform.InverseTransformPoint(ray.origin) - LocalCenter;
            Vector3 direction = transform.InverseTransformPoint(ray.origin + ray.direction) - LocalCenter - origin;
            Vector3 half = LocalSize * 0.5f;
            float enter = float.NegativeInfinity;
            float exit = float.PositiveInfinity;
            int enterAxis = -1;
            for (int i = 0; i < 3; i++)
            {
                if (Math.Abs(direction[i]) < 1e-9f)
                {
                    if (Math.Abs(origin[i]) > half[i])
                    {
                        return false;
                    }
                    continue;
                }
                float t1 = (-half[i] - origin[i]) / direction[i];
                float t2 = (half[i] - origin[i]) / direction[i];
                if (t1 > t2)
                {
                    (t1, t2) = (t2, t1);
                }
                if (t1 > enter)
                {
                    enter = t1;
                    enterAxis = i;
                }
                exit = Math.Min(exit, t2);
            }
            if (enterAxis < 0 || enter > exit || enter < 0f)
            {
                return false;
            }
            var localNormal = new Vector3();
            localNormal[enterAxis] = direction[enterAxis] > 0f ? -1f : 1f;
            Vector3 scale = transform.lossyScale;
            normal = (transform.rotation * new Vector3(localNormal.x / scale.x, localNormal.y / scale.y, localNormal.z / scale.z)).normalized;
            distance = enter;
            return true;
        }
    }
}
