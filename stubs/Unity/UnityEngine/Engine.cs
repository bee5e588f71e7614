// Stand-in for the Unity engine: the runtime behind the stand-in's objects. It keeps the objects,
// sends the script messages, runs coroutines and timers, destroys, copies and loads scenes.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    internal static class Engine
    {
        private const BindingFlags Members = BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        internal static readonly List<GameObject> Objects = new();
        internal static readonly List<Coroutine> Coroutines = new();
        internal static readonly List<(float time, Action action)> Timers = new();
        internal static readonly List<Object> DestroyQueue = new();
        internal static readonly Dictionary<string, Action> Scenes = new();
        private static readonly Dictionary<(Type, string), MethodInfo> s_methods = new();

        /// <summary>
        /// While above zero (a scene being built, a copy being made), no messages are sent.
        /// </summary>
        internal static int Loading;
        internal static string ActiveScene = "";
        internal static string PendingScene;

        internal static IEnumerable<GameObject> SceneObjects() =>
            Objects.ToArray().Where(o => !o.destroyed && !o.InPrefab && o.activeInHierarchy);

        internal static IEnumerable<T> SceneComponents<T>() =>
            SceneObjects().SelectMany(o => o.components.ToArray()).OfType<T>();

        private static bool CanSend(GameObject gameObject) =>
            Loading == 0 && !gameObject.destroyed && !gameObject.InPrefab && gameObject.activeInHierarchy;

        internal static void Send(MonoBehaviour behaviour, string message, params object[] args)
        {
            MethodInfo method = FindMethod(behaviour.GetType(), message);
            // A method whose parameter count differs from the arguments is skipped. So a handler
            // such as OnCollisionEnter declared without its Collision parameter, which Unity still
            // calls, gets nothing here.
            if (method == null || method.GetParameters().Length != args.Length)
            {
                return;
            }
            try
            {
                method.Invoke(behaviour, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.Lines.Add("Exception: " + e.InnerException);
            }
        }

        private static MethodInfo FindMethod(Type type, string message)
        {
            if (!s_methods.TryGetValue((type, message), out MethodInfo method))
            {
                for (Type current = type; method == null && current != typeof(MonoBehaviour); current = current.BaseType)
                {
                    method = current.GetMethods(Members).FirstOrDefault(m => m.Name == message);
                }
                s_methods[(type, message)] = method;
            }
            return method;
        }

        /// <summary>
        /// Awake on the first activation, then OnEnable, once the object is live and active.
        /// </summary>
        internal static void Awaken(MonoBehaviour behaviour)
        {
            if (behaviour.destroyed || !CanSend(behaviour.gameObject))
            {
                return;
            }
            if (!behaviour.awoken)
            {
                behaviour.awoken = true;
                Send(behaviour, "Awake");
            }
            if (behaviour.enabled && !behaviour.onEnableCalled && !behaviour.destroyed && CanSend(behaviour.gameObject))
            {
                behaviour.onEnableCalled = true;
                Send(behaviour, "OnEnable");
            }
        }

        internal static void Disable(MonoBehaviour behaviour)
        {
            if (behaviour.onEnableCalled)
            {
                behaviour.onEnableCalled = false;
                Send(behaviour, "OnDisable");
            }
        }

        internal static void ActiveChanged(GameObject gameObject, bool nowActive)
        {
            foreach (GameObject current in Tree(gameObject, activeOnly: true))
            {
                foreach (MonoBehaviour behaviour in current.components.OfType<MonoBehaviour>().ToArray())
                {
                    if (nowActive)
                    {
                        Awaken(behaviour);
                    }
                    else
                    {
                        Disable(behaviour);
                        StopCoroutines(behaviour);
                    }
                }
            }
        }

        private static List<GameObject> Tree(GameObject root, bool activeOnly)
        {
            var list = new List<GameObject> { root };
            foreach (Transform child in root.transform.children.ToArray())
            {
                if (!activeOnly || child.gameObject.activeSelf)
                {
                    list.AddRange(Tree(child.gameObject, activeOnly));
                }
            }
            return list;
        }

        internal static void Broadcast(string message)
        {
            foreach (GameObject gameObject in SceneObjects())
            {
                foreach (MonoBehaviour behaviour in gameObject.components.OfType<MonoBehaviour>().ToArray())
                {
                    if (behaviour.enabled && behaviour.started && !behaviour.destroyed && CanSend(gameObject))
                    {
                        Send(behaviour, message);
                    }
                }
            }
        }

        internal static void RunStarts()
        {
            foreach (GameObject gameObject in SceneObjects())
            {
                foreach (MonoBehaviour behaviour in gameObject.components.OfType<MonoBehaviour>().ToArray())
                {
                    if (behaviour.awoken && behaviour.enabled && !behaviour.started && !behaviour.destroyed && CanSend(gameObject))
                    {
                        behaviour.started = true;
                        Send(behaviour, "Start");
                    }
                }
            }
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var coroutine = new Coroutine { owner = owner };
            coroutine.stack.Push(routine);
            Coroutines.Add(coroutine);
            Step(coroutine);
            return coroutine;
        }

        private static void Step(Coroutine coroutine)
        {
            while (!coroutine.done)
            {
                IEnumerator top = coroutine.stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.Lines.Add("Exception: " + e);
                    coroutine.done = true;
                    break;
                }
                if (coroutine.done)
                {
                    break;
                }
                if (!moved)
                {
                    coroutine.stack.Pop();
                    coroutine.done = coroutine.stack.Count == 0;
                    continue;
                }
                if (top.Current is IEnumerator nested)
                {
                    coroutine.stack.Push(nested);
                    continue;
                }
                coroutine.waitingFor = top.Current;
                coroutine.yieldFrame = Time.frameCount;
                if (top.Current is WaitForSeconds wait)
                {
                    coroutine.resumeAt = Time.time + wait.Seconds;
                }
                return;
            }
            Coroutines.Remove(coroutine);
        }

        /// <summary>
        /// Resumes the coroutines whose wait is over: after a physics step those waiting for it,
        /// otherwise the frame and time waits.
        /// </summary>
        internal static void ResumeCoroutines(bool afterFixedStep)
        {
            foreach (Coroutine coroutine in Coroutines.ToArray())
            {
                if (coroutine.done)
                {
                    Coroutines.Remove(coroutine);
                    continue;
                }
                // Yielding a Coroutine falls to the default case and resumes on the next frame;
                // Unity waits until that coroutine has finished.
                bool ready = coroutine.waitingFor switch
                {
                    WaitForFixedUpdate => afterFixedStep,
                    WaitForSeconds => !afterFixedStep && Time.time >= coroutine.resumeAt && Time.frameCount > coroutine.yieldFrame,
                    _ => !afterFixedStep && Time.frameCount > coroutine.yieldFrame,
                };
                if (ready)
                {
                    Step(coroutine);
                }
            }
        }

        private static void StopCoroutines(MonoBehaviour owner)
        {
            foreach (Coroutine coroutine in Coroutines.Where(c => c.owner == (object)owner))
            {
                coroutine.done = true;
            }
        }

        internal static void Schedule(float delay, Action action)
        {
            Timers.Add((Time.time + delay, action));
        }

        internal static void RunTimers()
        {
            foreach (var timer in Timers.ToArray())
            {
                if (Time.time >= timer.time)
                {
                    Timers.Remove(timer);
                    timer.action();
                }
            }
        }

        internal static void QueueDestroy(Object obj)
        {
            if (obj is null || obj.destroyed || obj.destroyQueued)
            {
                return;
            }
            obj.destroyQueued = true;
            DestroyQueue.Add(obj);
        }

        internal static void FlushDestroys()
        {
            while (DestroyQueue.Count > 0)
            {
                Object[] queued = DestroyQueue.ToArray();
                DestroyQueue.Clear();
                foreach (Object obj in queued)
                {
                    DestroyNow(obj);
                }
            }
        }

        /// <summary>
        /// A GameObject goes with its children and components: OnDisable, then OnDestroy.
        /// </summary>
        internal static void DestroyNow(Object obj)
        {
            if (obj.destroyed)
            {
                return;
            }
            if (obj is GameObject root)
            {
                List<GameObject> tree = Tree(root, activeOnly: false);
                MonoBehaviour[] behaviours = tree.SelectMany(o => o.components.OfType<MonoBehaviour>()).ToArray();
                foreach (MonoBehaviour behaviour in behaviours)
                {
                    Disable(behaviour);
                    StopCoroutines(behaviour);
                }
                foreach (MonoBehaviour behaviour in behaviours.Where(b => b.awoken))
                {
                    Send(behaviour, "OnDestroy");
                }
                root.transform.parent?.children.Remove(root.transform);
                foreach (GameObject gameObject in tree)
                {
                    gameObject.destroyed = true;
                    gameObject.components.ForEach(c => c.destroyed = true);
                    Objects.Remove(gameObject);
                }
            }
            else if (obj is Component component)
            {
                if (component is MonoBehaviour behaviour)
                {
                    Disable(behaviour);
                    StopCoroutines(behaviour);
                    if (behaviour.awoken)
                    {
                        Send(behaviour, "OnDestroy");
                    }
                }
                component.gameObject.components.Remove(component);
                component.destroyed = true;
            }
            else
            {
                obj.destroyed = true;
            }
        }

        internal static void LoadScene(string sceneName)
        {
            PendingScene = null;
            foreach (GameObject gameObject in Objects.ToArray())
            {
                if (gameObject.transform.parent is null)
                {
                    DestroyNow(gameObject);
                }
            }
            ActiveScene = sceneName;
            Loading++;
            try
            {
                // An unregistered name throws KeyNotFoundException here, after the old root
                // objects are already destroyed; Unity instead logs an error and leaves the
                // current scene loaded.
                Scenes[sceneName]();
            }
            finally
            {
                Loading--;
            }
            foreach (GameObject gameObject in Objects.ToArray())
            {
                if (CanSend(gameObject))
                {
                    gameObject.components.OfType<MonoBehaviour>().ToList().ForEach(Awaken);
                }
            }
        }

        /// <summary>
        /// Copies a GameObject hierarchy: new components with their public and [SerializeField]
        /// fields copied, references inside the hierarchy pointed at the copies; then Awake and
        /// OnEnable of the copy.
        /// </summary>
        internal static T Instantiate<T>(T original, Transform parent, Vector3? position, Quaternion? rotation) where T : Object
        {
            GameObject source = original as GameObject ?? ((Component)(Object)original).gameObject;
            var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            GameObject copy;
            Loading++;
            try
            {
                copy = CloneTree(source, map);
                copy.name = source.name + "(Clone)";
                foreach (var pair in map.ToArray())
                {
                    if (pair.Key is Component component && pair.Key is not Transform)
                    {
                        CopyFields(component, pair.Value, map);
                    }
                }
                if (parent is not null)
                {
                    copy.transform.SetParent(parent, false);
                }
                if (position.HasValue)
                {
                    copy.transform.SetPositionAndRotation(position.Value, rotation.Value);
                }
            }
            finally
            {
                Loading--;
            }
            if (CanSend(copy))
            {
                ActiveChanged(copy, true);
            }
            return (T)map[original];
        }

        private static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map)
        {
            var copy = new GameObject(source.name) { layer = source.layer, tag = source.tag };
            copy.SetActive(source.activeSelf);
            map[source] = copy;
            if (source.transform is RectTransform rectTransform)
            {
                ((RectTransform)copy.AddComponentRaw(typeof(RectTransform))).sizeDelta = rectTransform.sizeDelta;
            }
            map[source.transform] = copy.transform;
            copy.transform.localPosition = source.transform.localPosition;
            copy.transform.localRotation = source.transform.localRotation;
            copy.transform.localScale = source.transform.localScale;
            foreach (Component component in source.components.Skip(1))
            {
                Component added = copy.AddComponentRaw(component.GetType());
                map[component] = added;
                if (component is Behaviour behaviour)
                {
                    ((Behaviour)added).enabled = behaviour.enabled;
                }
            }
            foreach (Transform child in source.transform.children)
            {
                CloneTree(child.gameObject, map).transform.SetParent(copy.transform, false);
            }
            return copy;
        }

        /// <summary>
        /// A public field marked [NonSerialized] still counts here, so Instantiate copies it and
        /// InitSerializedFields fills it; Unity leaves such a field out of serialization.
        /// </summary>
        private static bool IsSerialized(FieldInfo field) =>
            !field.IsInitOnly && !typeof(Delegate).IsAssignableFrom(field.FieldType)
            && (field.DeclaringType.Assembly == typeof(Engine).Assembly || field.IsPublic || field.IsDefined(typeof(SerializeField)));

        private static IEnumerable<FieldInfo> SerializedFields(Type type)
        {
            for (Type current = type; current != typeof(Object) && current != typeof(Component) && current != typeof(Behaviour)
                && current != typeof(MonoBehaviour) && current != typeof(object); current = current.BaseType)
            {
                foreach (FieldInfo field in current.GetFields(Members).Where(IsSerialized))
                {
                    yield return field;
                }
            }
        }

        private static void CopyFields(object source, object target, Dictionary<Object, Object> map)
        {
            foreach (FieldInfo field in SerializedFields(source.GetType()))
            {
                field.SetValue(target, CopyValue(field.GetValue(source), map));
            }
        }

        private static object CopyValue(object value, Dictionary<Object, Object> map)
        {
            switch (value)
            {
                case null:
                    return null;
                case Object obj:
                    return map.TryGetValue(obj, out Object copy) ? copy : obj;
                case Array array:
                    var arrayCopy = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
                    for (int i = 0; i < array.Length; i++)
                    {
                        arrayCopy.SetValue(CopyValue(array.GetValue(i), map), i);
                    }
                    return arrayCopy;
                case IList list when value.GetType().IsGenericType:
                    var listCopy = (IList)Activator.CreateInstance(value.GetType());
                    foreach (object item in list)
                    {
                        listCopy.Add(CopyValue(item, map));
                    }
                    return listCopy;
            }
            Type type = value.GetType();
            if (type.IsClass && type != typeof(string) && type.IsDefined(typeof(SerializableAttribute), false))
            {
                object copy = Activator.CreateInstance(type, true);
                CopyFields(value, copy, map);
                return copy;
            }
            // An instance of a class not marked [Serializable] also reaches here, so the copy
            // shares the original's object; Unity does not serialize such a field, so a clone
            // keeps the value its own initialiser gave it.
            return value;
        }

        /// <summary>
        /// As Unity's serializer does for a new script: a serialized array, list or serializable class
        /// is never null.
        /// </summary>
        internal static void InitSerializedFields(Component component)
        {
            foreach (FieldInfo field in SerializedFields(component.GetType()))
            {
                Type type = field.FieldType;
                if (field.GetValue(component) != null || field.DeclaringType.Assembly == typeof(Engine).Assembly)
                {
                    continue;
                }
                if (type.IsArray)
                {
                    field.SetValue(component, Array.CreateInstance(type.GetElementType(), 0));
                }
                else if ((type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
                    || (type.IsClass && type.IsDefined(typeof(SerializableAttribute), false) && !typeof(Object).IsAssignableFrom(type)))
                {
                    field.SetValue(component, Activator.CreateInstance(type, true));
                }
            }
        }
    }
}
