// Stand-in for the Unity engine: a renderer holding its material; nothing is drawn.
namespace UnityEngine
{
    public class Renderer : Component
    {
        private Material _sharedMaterial;
        private bool _ownsMaterial;

        public bool enabled { get; set; } = true;

        public Material sharedMaterial
        {
            get => _sharedMaterial;
            set
            {
                _sharedMaterial = value;
                _ownsMaterial = false;
            }
        }

        /// <summary>
        /// The first read gives this renderer its own copy of the shared material.
        /// </summary>
        public Material material
        {
            get
            {
                if (!_ownsMaterial)
                {
                    _sharedMaterial = _sharedMaterial == null ? new Material() : new Material(_sharedMaterial);
                    _ownsMaterial = true;
                }
                return _sharedMaterial;
            }
            set => sharedMaterial = value;
        }
    }
}
