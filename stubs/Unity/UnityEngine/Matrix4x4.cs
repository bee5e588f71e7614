// Stand-in for the Unity engine: a 4x4 transform matrix, as the gizmo matrix uses it.
using System;

namespace UnityEngine
{
    [Serializable]
    public struct Matrix4x4
    {
        private float[] _m;

        public float this[int row, int column]
        {
            get => _m == null ? (row == column ? 1f : 0f) : _m[row * 4 + column];
        }

        public static Matrix4x4 identity => default;

        public static Matrix4x4 TRS(Vector3 position, Quaternion rotation, Vector3 scale)
        {
            var m = new float[16];
            Vector3[] axes = { rotation * Vector3.right * scale.x, rotation * Vector3.up * scale.y, rotation * Vector3.forward * scale.z };
            for (int column = 0; column < 3; column++)
            {
                for (int row = 0; row < 3; row++)
                {
                    m[row * 4 + column] = axes[column][row];
                }
                m[column * 4 + 3] = position[column];
            }
            m[15] = 1f;
            return new Matrix4x4 { _m = m };
        }
    }
}
