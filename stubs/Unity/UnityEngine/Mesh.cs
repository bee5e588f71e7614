// Stand-in for the Unity engine: mesh data in one submesh.
namespace UnityEngine
{
    public sealed class Mesh : Object
    {
        private Vector3[] _vertices = new Vector3[0];
        private Vector3[] _normals = new Vector3[0];
        private Vector2[] _uv = new Vector2[0];
        private int[] _triangles = new int[0];

        /// <summary>
        /// Always true in this stub, unlike Unity, which gives false for a mesh imported without
        /// Read/Write enabled.
        /// </summary>
        public bool isReadable => true;
        public int subMeshCount => 1;
        public Bounds bounds { get; private set; }

        public Vector3[] vertices
        {
            get => (Vector3[])_vertices.Clone();
            set => _vertices = (Vector3[])value.Clone();
        }

        public Vector3[] normals
        {
            get => (Vector3[])_normals.Clone();
            set => _normals = (Vector3[])value.Clone();
        }

        public Vector2[] uv
        {
            get => (Vector2[])_uv.Clone();
            set => _uv = (Vector2[])value.Clone();
        }

        public int[] triangles
        {
            get => (int[])_triangles.Clone();
            set
            {
                _triangles = (int[])value.Clone();
                RecalculateBounds();
            }
        }

        /// <summary>
        /// The submesh index is ignored and every triangle is returned, unlike Unity, which returns
        /// only that submesh's triangles.
        /// </summary>
        public int[] GetTriangles(int submesh) => triangles;

        public void RecalculateBounds()
        {
            if (_vertices.Length == 0)
            {
                bounds = default;
                return;
            }
            Vector3 min = _vertices[0];
            Vector3 max = _vertices[0];
            foreach (Vector3 vertex in _vertices)
            {
                min = new Vector3(Mathf.Min(min.x, vertex.x), Mathf.Min(min.y, vertex.y), Mathf.Min(min.z, vertex.z));
                max = new Vector3(Mathf.Max(max.x, vertex.x), Mathf.Max(max.y, vertex.y), Mathf.Max(max.z, vertex.z));
            }
            bounds = new Bounds((min + max) * 0.5f, max - min);
        }
    }
}
