// Stand-in for the Unity engine's Splines package: a polyline through its knots, measured by arc
// length.
using System.Collections.Generic;

namespace UnityEngine.Splines
{
    public sealed class Spline
    {
        private readonly List<Vector3> _knots;

        public Spline(IEnumerable<Vector3> knots)
        {
            _knots = new List<Vector3>(knots);
        }

        public float GetLength()
        {
            float length = 0f;
            for (int i = 1; i < _knots.Count; i++)
            {
                length += Vector3.Distance(_knots[i - 1], _knots[i]);
            }
            return length;
        }

        /// <summary>
        /// The point at a fraction t of the length, and the derivative by t there.
        /// </summary>
        internal (Vector3 position, Vector3 tangent) Evaluate(float t)
        {
            float length = GetLength();
            float remaining = Mathf.Clamp01(t) * length;
            for (int i = 1; i < _knots.Count; i++)
            {
                float segment = Vector3.Distance(_knots[i - 1], _knots[i]);
                if (remaining <= segment || i == _knots.Count - 1)
                {
                    Vector3 direction = (_knots[i] - _knots[i - 1]).normalized;
                    return (_knots[i - 1] + direction * Mathf.Min(remaining, segment), direction * length);
                }
                remaining -= segment;
            }
            return (_knots.Count > 0 ? _knots[0] : Vector3.zero, Vector3.zero);
        }
    }
}
