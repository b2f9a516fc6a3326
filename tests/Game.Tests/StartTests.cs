using System.Collections.Generic;
using UnityEngine;
using Xunit;
using Logger = ObbeRelLogger.Logger;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class StartTests
{
    private class Probe : MonoBehaviour, IServiceLocatorComponent, IAwake, IStartable, IUpdateable
    {
        [ServiceLocatorComponent(true)] private Logger _logger;
        public readonly List<string> Calls = new List<string>();
        public ServiceLocator MyServiceLocator { get; set; }
        public bool Enabled { get; set; } = true;
        public Logger FoundLogger => _logger;
        public void CustomAwake() => Calls.Add(_logger != null ? "awake" : "awake without logger");
        public void CustomStart() => Calls.Add("start");
        public void CustomUpdate() => Calls.Add("update");
    }

    // S1: the scene locator fills the members, then runs CustomAwake, CustomStart, CustomUpdate.
    [Fact]
    public void SceneLocatorStartsEveryComponentInOrder()
    {
        Probe probe = null;
        FactoryScene.Build(scene => probe = scene.Add("Probe").AddComponent<Probe>());

        // The scene's first frame starts and updates it.
        Assert.Equal(new[] { "awake", "start", "update" }, probe.Calls);
        Assert.NotNull(probe.MyServiceLocator);
        InputPlayer.Wait(2 * InputPlayer.FrameLength);
        Assert.Equal(new[] { "awake", "start", "update", "update", "update" }, probe.Calls);
        // The robot's battery was set up by its CustomAwake and CustomStart.
        Assert.Equal(100f, Object.FindObjectOfType<AIController>().CurrentEnergy.Value);

        probe.Enabled = false;
        InputPlayer.Wait(InputPlayer.FrameLength);
        Assert.Equal(5, probe.Calls.Count);
    }

    // S1: the real scene's managers run each frame: the player's state machine walks it backward
    // on the movement axis, its gravity keeps it on the floor, and orders start arriving.
    [Fact]
    public void SceneManagersRunEachFrame()
    {
        InputPlayer.Play("axis Move Vertical -1", "wait 1", "axis Move Vertical 0");
        Vector3 position = Object.FindObjectOfType<PlayerStateMachine>().transform.position;
        Assert.InRange(position.z, -3f, -2f);
        Assert.InRange(position.y, -0.01f, 0.01f);

        // The orders manager's customers call.
        InputPlayer.Wait(9.5f);
        Assert.NotEmpty(Object.FindObjectOfType<OrdersManager>().GeneratedOrders);
    }

    // S1 mistake: a component that already has a locator keeps it.
    [Fact]
    public void ComponentKeepsTheLocatorItAlreadyHas()
    {
        Probe probe = null;
        ServiceLocator own = null;
        FactoryScene.Build(scene =>
        {
            GameObject item = scene.Add("Item");
            own = item.AddComponent<ServiceLocator>();
            probe = item.AddComponent<Probe>();
        });
        Assert.Same(own, probe.MyServiceLocator);
        ((IServiceLocatorComponent)probe).SetupServiceLocator(SceneServiceLocator.Instance);
        Assert.Same(own, probe.MyServiceLocator);
    }
}
