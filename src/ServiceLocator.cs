using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

/// <summary>
/// One per object: gathers the components of its object and of its children up to the next
/// child locator, and answers lookups for them.
/// </summary>
public class ServiceLocator : MonoBehaviour
{
    private readonly List<Component> _components = new List<Component>();
    private readonly List<ServiceLocator> _childLocators = new List<ServiceLocator>();

    public ServiceLocator ParentLocator { get; private set; }

    // A spawned object's locator gathers its components and fills their members as it wakes, from
    // its own and the locators above it, so their Awake and OnEnable find them; ConnectObject then
    // runs their CustomAwake and CustomStart.
    private void Awake()
    {
        if (_components.Count > 0)
            return;
        ParentLocator ??= transform.parent != null ? transform.parent.GetComponentInParent<ServiceLocator>(true) : null;
        List<Component> gathered = new List<Component>();
        Gather(gathered);
        foreach (Component component in gathered)
            InjectMembers(component);
    }

    public bool TryGetServiceLocatorComponent<T>(out T component, bool callInitInterfaces = false, bool searchRecursively = false)
    {
        component = default;
        if (!TryGetServiceLocatorComponent(typeof(T), out object found, callInitInterfaces, searchRecursively))
            return false;
        component = (T)found;
        return true;
    }

    public bool TryGetServiceLocatorComponent(Type type, out object component, bool callInitInterfaces = false, bool searchRecursively = false)
    {
        component = _components.FirstOrDefault(item => item != null && type.IsInstanceOfType(item));
        for (int i = 0; component == null && searchRecursively && i < _childLocators.Count; i++)
            if (_childLocators[i] != null)
                _childLocators[i].TryGetServiceLocatorComponent(type, out component, false, true);
        if (component == null)
            return false;
        // An object spawned after the start is set up on first lookup.
        if (callInitInterfaces && component is IServiceLocatorComponent { MyServiceLocator: null } spawned)
            ConnectObject(((Component)spawned).transform);
        return true;
    }

    public bool TryGetAllServiceLocatorComponentsOfType<T>(out List<T> components, bool searchRecursively = false)
    {
        components = new List<T>();
        CollectAll(components, searchRecursively);
        return components.Count > 0;
    }

    private void CollectAll<T>(List<T> components, bool searchRecursively)
    {
        components.AddRange(_components.Where(item => item != null).OfType<T>());
        if (searchRecursively)
            foreach (ServiceLocator child in _childLocators.Where(item => item != null))
                child.CollectAll(components, true);
    }

    /// <summary>
    /// Joins an object spawned after the start to this locator: it is gathered, its members
    /// are filled, and it runs CustomAwake and CustomStart before its first CustomUpdate.
    /// </summary>
    public void ConnectObject(Transform objectTransform)
    {
        List<Component> gathered = new List<Component>();
        ServiceLocator own = objectTransform.GetComponent<ServiceLocator>();
        if (own != null && own != this)
            AdoptLocator(own, gathered);
        else
            Gather(objectTransform, gathered);
        SceneServiceLocator.Initialize(gathered);
    }

    /// <summary>
    /// Gathers this locator's own components and, through its child locators, their components
    /// into all.
    /// </summary>
    internal void Gather(List<Component> all)
    {
        _components.Clear();
        _childLocators.Clear();
        Gather(transform, all);
    }

    protected void Gather(Transform root, List<Component> all)
    {
        foreach (Component component in root.GetComponents<Component>())
        {
            if (component is Transform || _components.Contains(component))
                continue;
            _components.Add(component);
            all.Add(component);
            if (component is IServiceLocatorComponent serviceLocatorComponent)
                serviceLocatorComponent.SetupServiceLocator(this);
        }
        foreach (Transform child in root)
        {
            ServiceLocator childLocator = child.GetComponent<ServiceLocator>();
            if (childLocator == null)
            {
                Gather(child, all);
                continue;
            }
            AdoptLocator(childLocator, all);
        }
    }

    protected void AdoptLocator(ServiceLocator childLocator, List<Component> all)
    {
        childLocator.ParentLocator = this;
        if (!_childLocators.Contains(childLocator))
            _childLocators.Add(childLocator);
        childLocator.Gather(all);
    }

    /// <summary>
    /// Fills the [ServiceLocatorComponent] fields of a component: from its own locator and the
    /// locators above it, then, unless the attribute says isLocal, from the whole scene.
    /// </summary>
    internal static void InjectMembers(Component component)
    {
        ServiceLocator own = component.GetComponentInParent<ServiceLocator>(true) ?? SceneServiceLocator.Instance;
        for (Type type = component.GetType(); type != null && type != typeof(MonoBehaviour); type = type.BaseType)
            foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            {
                ServiceLocatorComponentAttribute attribute = field.GetCustomAttribute<ServiceLocatorComponentAttribute>();
                if (attribute == null)
                    continue;
                object found = null;
                for (ServiceLocator locator = own; locator != null && found == null; locator = locator.ParentLocator)
                    locator.TryGetServiceLocatorComponent(field.FieldType, out found, false, locator == own && attribute.IsSearchedInChilds);
                if (found == null && !attribute.IsLocal && SceneServiceLocator.Instance != null)
                    SceneServiceLocator.Instance.TryGetServiceLocatorComponent(field.FieldType, out found, false, attribute.IsSearchedInChilds);
                if (found != null)
                    field.SetValue(component, found);
                else if (attribute.NotNull)
                    Debug.LogError($"{component.name}: no {field.FieldType.Name} found for {type.Name}.{field.Name}");
            }
    }
}
