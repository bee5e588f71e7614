using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.InputSystem;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Base of the tests: a fresh engine for each test, and scene building as Unity's loader does it,
/// with serialized fields set by name.
/// </summary>
public abstract class SceneTest
{
    protected SceneTest()
    {
        EngineHost.Reset();
    }

    protected static void Load(Action build)
    {
        EngineHost.LoadScene("Test", build);
    }

    protected static GameObject Go(string name, Transform parent = null, string layer = null)
    {
        var gameObject = new GameObject(name);
        if (parent != null)
        {
            gameObject.transform.SetParent(parent, false);
        }
        if (layer != null)
        {
            gameObject.layer = LayerMask.NameToLayer(layer);
        }
        return gameObject;
    }

    protected static T Add<T>(GameObject gameObject, params (string field, object value)[] fields) where T : Component
    {
        T component = gameObject.AddComponent<T>();
        foreach (var (field, value) in fields)
        {
            EngineHost.Set(component, field, value);
        }
        return component;
    }

    protected static InputActionReference Action(string name)
    {
        var reference = ScriptableObject.CreateInstance<InputActionReference>();
        reference.name = name;
        return reference;
    }

    protected static AudioClip Clip(string name, float length = 0.5f) => new AudioClip(name, length);

    protected static List<string> Played(AudioSource source) =>
        EngineHost.Sounds.Where(s => s.source == source).Select(s => s.clip.name).ToList();

    protected static void AssertNear(Vector3 expected, Vector3 actual, float tolerance = 0.05f)
    {
        Assert.True(Vector3.Distance(expected, actual) <= tolerance, $"Expected {expected}, got {actual}");
    }

    protected static void Frames(int count)
    {
        for (int i = 0; i < count; i++)
        {
            EngineHost.Frame();
        }
    }
}
