using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// The scene's root locator. On Awake it sets up every locator in the scene, fills every
/// [ServiceLocatorComponent] member and runs CustomAwake on every IAwake; on Start, when every
/// object of the scene has had its Awake, it runs CustomStart on every IStartable; each frame
/// it runs CustomUpdate on every enabled IUpdateable.
/// </summary>
public class SceneServiceLocator : ServiceLocator
{
    private static readonly List<IUpdateable> _updateables = new List<IUpdateable>();
    private static readonly HashSet<Component> _initialized = new HashSet<Component>();
    private List<Component> _toStart;

    public static SceneServiceLocator Instance { get; private set; }

    private void Awake()
    {
        Instance = this;
        _updateables.Clear();
        _initialized.Clear();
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
        _toStart = Initialize(all, false);
    }

    private void Start() => StartComponents(_toStart);

    /// <summary>
    /// Fills the members of the gathered components, then runs CustomAwake, then (unless start
    /// is false) CustomStart, and from then on CustomUpdate each frame. Returns the components.
    /// </summary>
    internal static List<Component> Initialize(List<Component> components, bool start = true)
    {
        // An object connected twice is set up once.
        components = components.Where(component => _initialized.Add(component)).ToList();
        foreach (Component component in components)
            InjectMembers(component);
        // As with Unity's own messages, one component's exception does not stop the others.
        foreach (IAwake awake in components.OfType<IAwake>())
            Run(awake.CustomAwake);
        if (start)
            StartComponents(components);
        return components;
    }

    private static void StartComponents(List<Component> components)
    {
        foreach (IStartable startable in components.OfType<IStartable>())
            Run(startable.CustomStart);
        _updateables.AddRange(components.OfType<IUpdateable>().Where(item => !_updateables.Contains(item)));
    }

    private static void Run(System.Action step)
    {
        try
        {
            step();
        }
        catch (System.Exception exception)
        {
            Debug.LogException(exception);
        }
    }

    private void Update()
    {
        foreach (IUpdateable updateable in _updateables.ToList())
        {
            if (updateable is Object unityObject && unityObject == null)
                _updateables.Remove(updateable);
            else if (updateable.Enabled)
                Run(updateable.CustomUpdate);
        }
    }
}
