// Stand-in for the Unity engine: the base of every engine object. A destroyed object equals null.
namespace UnityEngine
{
    public class Object
    {
        private string _name;

        private static int s_lastId;

        internal readonly int id = ++s_lastId;
        internal bool destroyed;
        internal bool destroyQueued;

        public string name
        {
            get => GetName();
            set => SetName(value);
        }

        internal virtual string GetName() => _name;

        internal virtual void SetName(string value)
        {
            _name = value;
        }

        public static bool operator ==(Object a, Object b)
        {
            bool aIsNull = a is null || a.destroyed;
            bool bIsNull = b is null || b.destroyed;
            if (aIsNull || bIsNull)
            {
                return aIsNull && bIsNull;
            }
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);

        public static implicit operator bool(Object obj) => obj != null;

        /// <summary>
        /// Takes effect at the end of the frame.
        /// </summary>
        public static void Destroy(Object obj)
        {
            Engine.QueueDestroy(obj);
        }

        /// <summary>
        /// Takes effect after t seconds of scaled time.
        /// </summary>
        public static void Destroy(Object obj, float t)
        {
            Engine.Schedule(t, () => Engine.QueueDestroy(obj));
        }

        public static T Instantiate<T>(T original) where T : Object => Engine.Instantiate(original, null, null, null);

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object =>
            Engine.Instantiate(original, null, position, rotation);

        public static T Instantiate<T>(T original, Transform parent) where T : Object => Engine.Instantiate(original, parent, null, null);

        /// <summary>
        /// Only components are matched here, so T of GameObject always gives null, unlike Unity,
        /// which can return a GameObject itself.
        /// </summary>
        public static T FindAnyObjectByType<T>() where T : Object
        {
            foreach (GameObject gameObject in Engine.SceneObjects())
            {
                if (gameObject.TryGetComponent(out T component))
                {
                    return component;
                }
            }
            return null;
        }
    }
}
