using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// The scene's root locator. On Awake it sets up every locator in the scene, fills every
/// [ServiceLocatorComponent] member, runs CustomAwake on every IAwake and then CustomStart on
/// every IStartable; each frame it runs CustomUpdate on every enabled IUpdateable.
/// </summary>
public class SceneServiceLocator : ServiceLocator
{
    private static readonly List<IUpdateable> _updateables = new List<IUpdateable>();

    public static SceneServiceLocator Instance { get; private set; }

    private void Awake()
    {
        Instance = this;
        _updateables.Clear();
        List<Component> all = new List<Component>();
        Gather(all);
        // Objects outside this locator's own hierarchy belong to the scene too.
        foreach (GameObject root in FindObjectsOfType<Transform>(true).Where(item => item.parent == null && item != transform).Select(item => item.gameObject))
        {
            ServiceLocator rootLocator = root.GetComponent<ServiceLocator>();
            if (rootLocator == null)
                Gather(root.transform, all);
            else
                AdoptLocator(rootLocator, all);
        }
        Initialize(all);
    }

    /// <summary>
    /// Fills the members of the gathered components, then runs CustomAwake, then CustomStart,
    /// and from then on CustomUpdate each frame.
    /// </summary>
    internal static void Initialize(List<Component> components)
    {
        foreach (Component component in components)
            InjectMembers(component);
        foreach (IAwake awake in components.OfType<IAwake>())
            awake.CustomAwake();
        foreach (IStartable startable in components.OfType<IStartable>())
            startable.CustomStart();
        _updateables.AddRange(components.OfType<IUpdateable>().Where(item => !_updateables.Contains(item)));
    }

    private void Update()
    {
        foreach (IUpdateable updateable in _updateables.ToList())
        {
            if (updateable is Object unityObject && unityObject == null)
                _updateables.Remove(updateable);
            else if (updateable.Enabled)
                updateable.CustomUpdate();
        }
    }
}
