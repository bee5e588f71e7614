/*
 * Builds scene content in code: named objects, components with fields set by name, input action
 * references, audio clips, boxes, effects, labels, pictures and buttons. Each helper returns what
 * it made so callers can wire it into other components.
 */
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.InputSystem;
using UnityEngine.UI;

/// <summary>
/// What a Unity scene file would hold, built in code: objects, components with their serialized
/// fields set by name, and blank placeholder art.
/// </summary>
public static class SceneKit
{
    /// <summary>
    /// One material shared by every box.
    /// </summary>
    private static readonly Material s_blank = new Material { name = "Blank" };

    public static GameObject Go(string name, Transform parent = null, Vector3? position = null, string layer = null)
    {
        var gameObject = new GameObject(name);
        if (parent != null)
        {
            // False keeps the local values, so a position given below is local to the parent.
            gameObject.transform.SetParent(parent, false);
        }
        if (position.HasValue)
        {
            gameObject.transform.localPosition = position.Value;
        }
        if (layer != null)
        {
            // NameToLayer turns the layer name into its index.
            gameObject.layer = LayerMask.NameToLayer(layer);
        }
        return gameObject;
    }

    public static T Add<T>(GameObject gameObject, params (string field, object value)[] fields) where T : Component
    {
        T component = gameObject.AddComponent<T>();
        // Fields are set at once, in the given order; a later entry for the same field wins, and
        // an unknown name throws ArgumentException.
        Set(component, fields);
        return component;
    }

    public static void Set(Object target, params (string field, object value)[] fields)
    {
        foreach (var (field, value) in fields)
        {
            EngineHost.Set(target, field, value);
        }
    }

    public static InputActionReference Action(string name)
    {
        // Only a named reference is made; no bindings are set here.
        var reference = ScriptableObject.CreateInstance<InputActionReference>();
        reference.name = name;
        return reference;
    }

    /// <summary>
    /// Clips are 0.4 s long unless a length is given.
    /// </summary>
    public static AudioClip Clip(string name, float length = 0.4f) => new AudioClip(name, length);

    /// <summary>
    /// A visible box: a unit cube mesh with a blank material, scaled, with a collider that fits it.
    /// </summary>
    public static GameObject Box(string name, Transform parent, Vector3 position, Vector3 size, string layer = "Default")
    {
        GameObject box = Go(name, parent, position, layer);
        // The mesh is a unit cube from -0.5 to 0.5, so the scale equals the box's size in metres.
        box.transform.localScale = size;
        var mesh = new Mesh { name = "Cube" };
        mesh.vertices = new[]
        {
            new Vector3(-0.5f, -0.5f, -0.5f), new Vector3(0.5f, -0.5f, -0.5f), new Vector3(0.5f, 0.5f, -0.5f), new Vector3(-0.5f, 0.5f, -0.5f),
            new Vector3(-0.5f, -0.5f, 0.5f), new Vector3(0.5f, -0.5f, 0.5f), new Vector3(0.5f, 0.5f, 0.5f), new Vector3(-0.5f, 0.5f, 0.5f),
        };
        // Twelve triangles, two for each of the six faces.
        mesh.triangles = new[] { 0, 2, 1, 0, 3, 2, 4, 5, 6, 4, 6, 7, 0, 1, 5, 0, 5, 4, 3, 6, 2, 3, 7, 6, 0, 4, 7, 0, 7, 3, 1, 2, 6, 1, 6, 5 };
        box.AddComponent<MeshFilter>().sharedMesh = mesh;
        box.AddComponent<MeshRenderer>().sharedMaterial = s_blank;
        // In Unity a BoxCollider added after the mesh takes the mesh's bounds, and the scale then
        // fits it to the box.
        box.AddComponent<BoxCollider>();
        return box;
    }

    /// <summary>
    /// A prefab that only shows for a moment, as a hit effect does.
    /// </summary>
    public static GameObject Effect(string name)
    {
        GameObject prefab = EngineHost.Prefab(name);
        // Every effect despawns after 0.5 s.
        Add<TimedDespawn>(prefab, ("_despawnDelay", 0.5f));
        return prefab;
    }

    public static TextMeshProUGUI Text(string name, Transform parent, Vector2 position, string text = "")
    {
        TextMeshProUGUI label = Add<TextMeshProUGUI>(Go(name, parent));
        ((RectTransform)label.transform).anchoredPosition = position;
        label.text = text;
        // Labels never take clicks.
        label.raycastTarget = false;
        return label;
    }

    public static Image Picture(string name, Transform parent, Vector2 position, Vector2 size, bool raycastTarget = false)
    {
        Image image = Add<Image>(Go(name, parent));
        var rectTransform = (RectTransform)image.transform;
        rectTransform.anchoredPosition = position;
        rectTransform.sizeDelta = size;
        image.raycastTarget = raycastTarget;
        return image;
    }

    public static Button Button(string name, Transform parent, Vector2 position, UnityAction onClick)
    {
        // Every button is 240 by 60 and is a raycast target.
        Image image = Picture(name, parent, position, new Vector2(240f, 60f), raycastTarget: true);
        Button button = Add<Button>(image.gameObject);
        button.onClick.AddListener(onClick);
        return button;
    }
}
