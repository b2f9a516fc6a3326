using UnityEngine;

/// <summary>
/// A ScriptableObject representing a hook for a Transform as an abstraction
/// </summary>
public class TransformHook : Hook<Transform>
{
    
}
