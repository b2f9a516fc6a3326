using UnityEngine;

/// <summary>
/// A ScriptableObject standing for a scene object of type T, so assets can refer to it.
/// </summary>
public class Hook<T> : ScriptableObject
{
}
