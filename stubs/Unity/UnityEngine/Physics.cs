// Stand-in for the Unity engine: queries against the boxes of enabled colliders on active objects,
// and the contact messages after each physics step. Nothing moves by itself.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public static class Physics
    {
        private static HashSet<(Collider, Collider)> s_contacts = new();

        private static IEnumerable<Collider> Colliders(int layerMask) =>
            Engine.SceneComponents<Collider>().Where(c => c.enabled && (layerMask & (1 << c.gameObject.layer)) != 0);

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = default;
            float nearest = maxDistance;
            bool found = false;
            foreach (Collider collider in Colliders(layerMask))
            {
                if (collider.Raycast(ray, out float distance, out Vector3 normal) && distance <= nearest)
                {
                    nearest = distance;
                    found = true;
                    hitInfo = new RaycastHit { point = ray.GetPoint(distance), normal = normal, distance = distance, collider = collider };
                }
            }
            return found;
        }

        public static Collider[] OverlapBox(Vector3 center, Vector3 halfExtents, Quaternion orientation, int layerMask)
        {
            Vector3[] axes = { orientation * Vector3.right, orientation * Vector3.up, orientation * Vector3.forward };
            return Colliders(layerMask).Where(c => BoxesOverlap(center, axes, halfExtents, c.WorldCenter, c.WorldAxes, c.WorldHalfExtents)).ToArray();
        }

        public static int OverlapBoxNonAlloc(Vector3 center, Vector3 halfExtents, Collider[] results, Quaternion orientation, int mask) =>
            Fill(OverlapBox(center, halfExtents, orientation, mask), results);

        /// <summary>
        /// Every collider is tested as its oriented box, using the closest point of the box found
        /// by clamping the offset on each axis, unlike Unity, which tests each collider's own
        /// shape, such as a sphere or capsule.
        /// </summary>
        public static int OverlapSphereNonAlloc(Vector3 position, float radius, Collider[] results, int layerMask)
        {
            Collider[] hits = Colliders(layerMask).Where(c =>
            {
                Vector3 offset = position - c.WorldCenter;
                Vector3 closest = c.WorldCenter;
                Vector3[] axes = c.WorldAxes;
                Vector3 half = c.WorldHalfExtents;
                for (int i = 0; i < 3; i++)
                {
                    closest += axes[i] * Mathf.Clamp(Vector3.Dot(offset, axes[i]), -half[i], half[i]);
                }
                return (closest - position).sqrMagnitude <= radius * radius;
            }).ToArray();
            return Fill(hits, results);
        }

        private static int Fill(Collider[] hits, Collider[] results)
        {
            int count = Math.Min(hits.Length, results.Length);
            Array.Copy(hits, results, count);
            return count;
        }

        /// <summary>
        /// Separating axis test of two oriented boxes: their face axes and the cross products of them.
        /// </summary>
        private static bool BoxesOverlap(Vector3 centerA, Vector3[] axesA, Vector3 halfA, Vector3 centerB, Vector3[] axesB, Vector3 halfB)
        {
            var axes = new List<Vector3>(axesA.Concat(axesB));
            foreach (Vector3 a in axesA)
            {
                foreach (Vector3 b in axesB)
                {
                    Vector3 cross = Vector3.Cross(a, b);
                    if (cross.sqrMagnitude > 1e-8f)
                    {
                        axes.Add(cross.normalized);
                    }
                }
            }
            Vector3 offset = centerB - centerA;
            foreach (Vector3 axis in axes)
            {
                float radiusA = 0f;
                float radiusB = 0f;
                for (int i = 0; i < 3; i++)
                {
                    radiusA += Math.Abs(Vector3.Dot(axesA[i], axis)) * halfA[i];
                    radiusB += Math.Abs(Vector3.Dot(axesB[i], axis)) * halfB[i];
                }
                if (Math.Abs(Vector3.Dot(offset, axis)) > radiusA + radiusB)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Two colliders that begin or end to overlap, when at least one has a Rigidbody, send
        /// OnTriggerEnter or OnTriggerExit when either is a trigger, else OnCollisionEnter.
        /// </summary>
        internal static void Step()
        {
            Collider[] colliders = Colliders(~0).ToArray();
            var contacts = new HashSet<(Collider, Collider)>();
            for (int i = 0; i < colliders.Length; i++)
            {
                for (int j = i + 1; j < colliders.Length; j++)
                {
                    Collider a = colliders[i];
                    Collider b = colliders[j];
                    Rigidbody bodyA = a.attachedRigidbody;
                    Rigidbody bodyB = b.attachedRigidbody;
                    if ((bodyA == null && bodyB == null) || (bodyA != null && bodyA == bodyB))
                    {
                        continue;
                    }
                    if (BoxesOverlap(a.WorldCenter, a.WorldAxes, a.WorldHalfExtents, b.WorldCenter, b.WorldAxes, b.WorldHalfExtents))
                    {
                        contacts.Add(a.id < b.id ? (a, b) : (b, a));
                    }
                }
            }
            HashSet<(Collider, Collider)> previous = s_contacts;
            s_contacts = contacts;
            foreach (var (a, b) in contacts.Where(c => !previous.Contains(c)))
            {
                if (a.isTrigger || b.isTrigger)
                {
                    SendTo(a, "OnTriggerEnter", b);
                    SendTo(b, "OnTriggerEnter", a);
                }
                else
                {
                    SendTo(a, "OnCollisionEnter", new Collision(b));
                    SendTo(b, "OnCollisionEnter", new Collision(a));
                }
            }
            foreach (var (a, b) in previous.Where(c => !contacts.Contains(c) && (c.Item1.isTrigger || c.Item2.isTrigger)))
            {
                if (a != null && b != null && a.enabled && b.enabled && a.gameObject.activeInHierarchy && b.gameObject.activeInHierarchy)
                {
                    SendTo(a, "OnTriggerExit", b);
                    SendTo(b, "OnTriggerExit", a);
                }
            }
        }

        internal static void Reset()
        {
            s_contacts = new HashSet<(Collider, Collider)>();
        }

        private static void SendTo(Collider receiver, string message, object argument)
        {
            foreach (MonoBehaviour behaviour in receiver.gameObject.components.OfType<MonoBehaviour>().ToArray())
            {
                if (behaviour.awoken && !behaviour.destroyed)
                {
                    Engine.Send(behaviour, message, argument);
                }
            }
        }
    }
}
