// Stand-in for the Unity engine: the base of everything attached to a GameObject.
namespace UnityEngine
{
    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;

        internal override string GetName() => gameObject.name;

        internal override void SetName(string value)
        {
            gameObject.name = value;
        }

        /// <summary>
        /// Called once when AddComponent adds this component.
        /// </summary>
        internal virtual void OnAdded()
        {
        }

        public bool CompareTag(string value) => gameObject.CompareTag(value);

        public T GetComponent<T>() => gameObject.GetComponent<T>();

        public bool TryGetComponent<T>(out T component) => gameObject.TryGetComponent(out component);

        public T GetComponentInParent<T>() => gameObject.GetComponentInParent<T>();
    }
}
