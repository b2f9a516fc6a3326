// The engine's part: builds the factory scene in code, as Unity would load it from the scene file.
using System;
using UnityEngine;
using Logger = ObbeRelLogger.Logger;

public class FactoryScene
{
    public GameObject Root { get; private set; }

    /// <summary>
    /// Builds the scene on an inactive root, sets the serialized fields, then activates it, so
    /// every component wakes with its fields set. addObjects may add more objects before that.
    /// </summary>
    public static FactoryScene Build(Action<FactoryScene> addObjects = null)
    {
        EngineLoop.Reset();
        var scene = new FactoryScene { Root = new GameObject("Scene") };
        scene.Root.SetActive(false);
        scene.Root.AddComponent<SceneServiceLocator>();

        GameObject managers = scene.Add("Managers");
        managers.AddComponent<Logger>();

        addObjects?.Invoke(scene);
        scene.Root.SetActive(true);
        return scene;
    }

    public GameObject Add(string name, GameObject parent = null)
    {
        var go = new GameObject(name);
        go.transform.SetParent((parent ?? Root).transform, false);
        return go;
    }

    public static void Set(object target, string field, object value) => EngineLoop.SetField(target, field, value);
}
