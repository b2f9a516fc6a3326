// The engine's part: builds the factory scene in code, as Unity would load it from the scene file.
using System;
using UnityEngine;
using Logger = ObbeRelLogger.Logger;

public partial class FactoryScene
{
    public GameObject Root { get; private set; }

    /// <summary>
    /// Builds the scene on an inactive root, sets the serialized fields, then activates it, so
    /// every component wakes with its fields set. addObjects may add more objects before that.
    /// The seed fixes the game's random numbers, so a run can be played again.
    /// Each area of the factory is built by its own part of this class.
    /// </summary>
    public static FactoryScene Build(Action<FactoryScene> addObjects = null, int seed = 1)
    {
        EngineLoop.Reset();
        UnityEngine.Random.InitState(seed);
        var scene = new FactoryScene { Root = new GameObject("Scene") };
        scene.Root.SetActive(false);
        scene.Root.AddComponent<SceneServiceLocator>();

        GameObject managers = scene.Add("Managers");
        managers.AddComponent<Logger>();

        scene.BuildServices();
        scene.BuildPlayer();
        scene.BuildProcessing();
        scene.BuildFuelAndPouring();
        scene.BuildPowerAndUpkeep();
        scene.BuildForming();
        scene.BuildOrders();
        scene.BuildRobot();
        scene.BuildQuests();
        scene.BuildBook();
        scene.BuildGameState();

        addObjects?.Invoke(scene);
        scene.Root.SetActive(true);
        // The first frame, in which every object that woke starts.
        EngineLoop.RunFrame(InputPlayer.FrameLength);
        return scene;
    }

    partial void BuildServices();
    partial void BuildPlayer();
    partial void BuildProcessing();
    partial void BuildFuelAndPouring();
    partial void BuildPowerAndUpkeep();
    partial void BuildForming();
    partial void BuildOrders();
    partial void BuildRobot();
    partial void BuildBook();
    partial void BuildQuests();
    partial void BuildGameState();

    public GameObject Add(string name, GameObject parent = null)
    {
        var go = new GameObject(name);
        go.transform.SetParent((parent ?? Root).transform, false);
        return go;
    }

    /// <summary>Makes a prefab: kept out of the scene until something instantiates it.</summary>
    public static GameObject Prefab(string name) => EngineLoop.CreatePrefab(name);

    public static void Set(object target, string field, object value) => EngineLoop.SetField(target, field, value);
}
