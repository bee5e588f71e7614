// Stand-in for the Unity engine's Splines package: converts between distance and the normalised
// place on a spline, by arc length.
namespace UnityEngine.Splines
{
    public static class SplineUtility
    {
        public static float ConvertIndexUnit(Spline spline, float t, PathIndexUnit fromPathUnit, PathIndexUnit targetPathUnit)
        {
            if (fromPathUnit == targetPathUnit)
            {
                return t;
            }
            float length = spline.GetLength();
            return fromPathUnit == PathIndexUnit.Distance ? (length > 0f ? t / length : 1f) : t * length;
        }
    }
}
