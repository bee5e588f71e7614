// Stand-in for the Unity engine: editor gizmos, which draw nothing since there is no renderer here.
namespace UnityEngine
{
    public static class Gizmos
    {
        public static Color color { get; set; }
        public static Matrix4x4 matrix { get; set; }

        public static void DrawIcon(Vector3 center, string name, bool allowScaling)
        {
        }

        public static void DrawIcon(Vector3 center, string name, bool allowScaling, Color tint)
        {
        }

        public static void DrawLine(Vector3 from, Vector3 to)
        {
        }

        public static void DrawWireSphere(Vector3 center, float radius)
        {
        }

        public static void DrawFrustum(Vector3 center, float fov, float maxRange, float minRange, float aspect)
        {
        }
    }
}
