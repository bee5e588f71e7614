// Stand-in for the Unity engine: a box collider; added beside a mesh it fits the mesh's bounds.
namespace UnityEngine
{
    public sealed class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;

        internal override Vector3 LocalCenter => center;
        internal override Vector3 LocalSize => size;

        internal override void OnAdded()
        {
            Mesh mesh = GetComponent<MeshFilter>()?.sharedMesh;
            if (mesh != null)
            {
                center = mesh.bounds.center;
                size = mesh.bounds.size;
            }
        }
    }
}
