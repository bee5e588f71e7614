using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Base of the tests: a fresh engine for each test; scenes are built with the example's SceneKit, as
/// Unity's loader does it, with serialized fields set by name.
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

    /// <summary>
    /// An object with a box collider, on a layer.
    /// </summary>
    protected static GameObject Box(string name, Vector3 position, string layer = "Destructible", Vector3? size = null)
    {
        GameObject box = SceneKit.Go(name, layer: layer);
        box.transform.position = position;
        box.AddComponent<BoxCollider>().size = size ?? Vector3.one;
        return box;
    }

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
