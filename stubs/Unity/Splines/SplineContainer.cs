// Stand-in for the Unity engine's Splines package: a component holding splines in its own space.
using System.Collections.Generic;
using Unity.Mathematics;

namespace UnityEngine.Splines
{
    public sealed class SplineContainer : MonoBehaviour
    {
        public IReadOnlyList<Spline> Splines { get; set; } = new List<Spline>();

        public float3 EvaluatePosition(int splineIndex, float t) => transform.TransformPoint(Splines[splineIndex].Evaluate(t).position);

        public float3 EvaluateTangent(int splineIndex, float t) => transform.TransformVector(Splines[splineIndex].Evaluate(t).tangent);

        public bool Evaluate(int splineIndex, float t, out float3 position, out float3 tangent, out float3 upVector)
        {
            position = EvaluatePosition(splineIndex, t);
            tangent = EvaluateTangent(splineIndex, t);
            // The up vector here is always the transform's up; Unity derives it from the spline's
            // knot rotations.
            upVector = transform.up;
            return true;
        }
    }
}
