// Stand-in for the Unity engine: a transform matrix, used only as the gizmo matrix. Gizmos draw
// nothing here, so it holds nothing.
namespace UnityEngine
{
    public struct Matrix4x4
    {
        public static Matrix4x4 TRS(Vector3 position, Quaternion rotation, Vector3 scale) => default;
    }
}
