using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts from a clean world with its own PlayerPrefs file and a fixed random seed.
/// </summary>
public abstract class World : IDisposable
{
    protected readonly string prefsFile = Path.Combine(Path.GetTempPath(), "prefs-" + Guid.NewGuid().ToString("N"));

    protected World()
    {
        Host.Reset();
        Environment.SetEnvironmentVariable("UNITY_PLAYERPREFS", prefsFile);
        UnityEngine.Random.InitState(1);
    }

    public void Dispose()
    {
        Host.Reset();
        File.Delete(prefsFile);
    }

    /// <summary>A scene object: built inactive so its inspector values are set before Awake.</summary>
    protected static T Add<T>(string name = "Object") where T : Component
    {
        var go = new GameObject(name);
        go.SetActive(false);
        return go.AddComponent<T>();
    }

    /// <summary>Wakes what Add built, as a loaded scene wakes.</summary>
    protected static T Wake<T>(T component) where T : Component
    {
        component.gameObject.SetActive(true);
        return component;
    }

    protected static Camera MainCamera(float x = 0f)
    {
        var go = new GameObject("Main Camera") { tag = "MainCamera" };
        go.transform.position = new Vector3(x, 0f, -10f);
        return go.AddComponent<Camera>();
    }

    protected static IntegerVariable Int() { return ScriptableObject.CreateInstance<IntegerVariable>(); }

    /// <summary>A flat ground box named "MeshPiece" from x0 to x1 with its top at y.</summary>
    protected static GameObject Ground(float x0, float x1, float y)
    {
        var go = new GameObject("MeshPiece");
        go.transform.position = new Vector3((x0 + x1) / 2f, y - 0.5f, 3f);
        go.AddComponent<BoxCollider>().size = new Vector3(x1 - x0, 1f, 12f);
        return go;
    }
}
