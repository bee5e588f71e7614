// Stand-in for the Unity engine: the host's part, which Unity's player would do. It loads scenes
// from builders, sets serialized fields by name as the scene loader does, runs frames, and passes on
// input and clicks.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;

namespace UnityEngine
{
    public static class EngineHost
    {
        private const float FrameTime = 1f / 60f;

        private static float s_fixedTime;

        /// <summary>
        /// Every clip that an AudioSource played, in order.
        /// </summary>
        public static List<(AudioSource source, AudioClip clip)> Sounds { get; } = new();

        public static IReadOnlyList<string> Logs => Debug.Lines;

        public static bool IsRunning => Application.isPlaying;

        /// <summary>
        /// The active objects of the loaded scene, in the order they were made.
        /// </summary>
        public static IEnumerable<GameObject> SceneObjects => Engine.SceneObjects();

        public static Vector2 MousePosition
        {
            get => Mouse.current.position.value;
            set => Mouse.current.position.value = value;
        }

        /// <summary>
        /// Clears every object and all engine state, as a fresh start of the player.
        /// </summary>
        public static void Reset()
        {
            foreach (GameObject gameObject in Engine.Objects)
            {
                gameObject.destroyed = true;
                gameObject.components.ForEach(c => c.destroyed = true);
            }
            Engine.Objects.Clear();
            Engine.Coroutines.Clear();
            Engine.Timers.Clear();
            Engine.DestroyQueue.Clear();
            Engine.Scenes.Clear();
            Engine.Loading = 0;
            Engine.ActiveScene = "";
            Engine.PendingScene = null;
            InputAction.All.Clear();
            Physics.Reset();
            Debug.Lines.Clear();
            Sounds.Clear();
            Time.time = 0f;
            Time.unscaledTime = 0f;
            Time.frameCount = 0;
            Time.deltaTime = 0f;
            Time.timeScale = 1f;
            s_fixedTime = 0f;
            Cursor.visible = true;
            Cursor.lockState = CursorLockMode.None;
            MousePosition = new Vector2(Screen.width / 2f, Screen.height / 2f);
            Random.InitState(1);
            Application.isPlaying = true;
        }

        public static void RegisterScene(string sceneName, Action build)
        {
            Engine.Scenes[sceneName] = build;
        }

        /// <summary>
        /// Builds the scene at once: its objects made and their fields set, then Awake and OnEnable
        /// in the order they were made.
        /// </summary>
        public static void LoadScene(string sceneName)
        {
            Engine.LoadScene(sceneName);
        }

        public static void LoadScene(string sceneName, Action build)
        {
            RegisterScene(sceneName, build);
            LoadScene(sceneName);
        }

        /// <summary>
        /// A GameObject that, with everything under it, gets no messages until it is copied.
        /// </summary>
        public static GameObject Prefab(string name) => new GameObject(name) { isPrefab = true };

        /// <summary>
        /// Sets a field by name, public or private, as the scene loader does; an array is converted to
        /// the field's array or list type.
        /// </summary>
        public static void Set(object target, string field, object value)
        {
            FieldInfo info = null;
            for (Type type = target.GetType(); info == null && type != null; type = type.BaseType)
            {
                info = type.GetField(field, BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            }
            if (info == null)
            {
                throw new ArgumentException($"{target.GetType().Name} has no field {field}");
            }
            Type fieldType = info.FieldType;
            if (value is Array array && !fieldType.IsInstanceOfType(value))
            {
                Type elementType = fieldType.IsArray ? fieldType.GetElementType() : fieldType.GetGenericArguments()[0];
                Array typed = Array.CreateInstance(elementType, array.Length);
                Array.Copy(array, typed, array.Length);
                value = fieldType.IsArray ? typed : Activator.CreateInstance(fieldType, typed);
            }
            info.SetValue(target, value);
        }

        /// <summary>
        /// One frame: Start, the physics steps with FixedUpdate and contacts, Update, coroutines and
        /// timers, LateUpdate, then the destroys of the frame and a pending scene load.
        /// </summary>
        public static void Frame()
        {
            Time.frameCount++;
            Time.unscaledTime += FrameTime;
            Time.deltaTime = FrameTime * Time.timeScale;
            Time.time += Time.deltaTime;
            Engine.RunStarts();
            while (s_fixedTime + Time.fixedDeltaTime <= Time.time + 1e-6f)
            {
                s_fixedTime += Time.fixedDeltaTime;
                Engine.Broadcast("FixedUpdate");
                Physics.Step();
                Engine.ResumeCoroutines(afterFixedStep: true);
            }
            Engine.Broadcast("Update");
            Engine.ResumeCoroutines(afterFixedStep: false);
            Engine.RunTimers();
            Engine.Broadcast("LateUpdate");
            Engine.FlushDestroys();
            if (Engine.PendingScene != null)
            {
                Engine.LoadScene(Engine.PendingScene);
            }
        }

        /// <summary>
        /// Runs frames for the given time, 60 a second, until Application.Quit.
        /// </summary>
        public static void Run(float seconds)
        {
            for (int i = 0; i < Mathf.RoundToInt(seconds / FrameTime) && Application.isPlaying; i++)
            {
                Frame();
            }
        }

        /// <summary>
        /// The action is triggered in the next frame.
        /// </summary>
        public static void Press(string actionName)
        {
            InputAction.Find(actionName).pressedFrame = Time.frameCount + 1;
        }

        /// <summary>
        /// Clicks the UI at the mouse; returns the object that took the click, or null.
        /// </summary>
        public static GameObject Click() => EventSystem.Click(MousePosition);

        /// <summary>
        /// As an animation clip's event: a set time after the bool turns true, the method is called on
        /// the animator's object.
        /// </summary>
        public static void AddAnimationEvent(Animator animator, string boolName, float delay, string method)
        {
            animator.AddEvent(boolName, delay, method);
        }
    }
}
