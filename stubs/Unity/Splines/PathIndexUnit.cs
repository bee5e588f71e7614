// Stand-in for the Unity engine's Splines package: how a place on a spline is measured.
namespace UnityEngine.Splines
{
    public enum PathIndexUnit
    {
        Distance,
        Normalized
    }
}
