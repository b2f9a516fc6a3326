using UnityEngine;

/// <summary>
/// Finds the scene object a quest task points the player at. A finder overrides either form;
/// each form falls back on the other.
/// </summary>
public abstract class AQuestTargetFinder : ScriptableObject
{
    public virtual Transform FindObject(ServiceLocator sceneServiceLocator)
    {
        return FindObject(sceneServiceLocator, out _);
    }

    /// <summary>
    /// Also hands back the target's own service locator, null when the target has none.
    /// </summary>
    public virtual Transform FindObject(ServiceLocator sceneServiceLocator, out ServiceLocator targetServiceLocator)
    {
        Transform target = FindObject(sceneServiceLocator);
        targetServiceLocator = target != null ? target.GetComponent<ServiceLocator>() : null;
        return target;
    }
}
