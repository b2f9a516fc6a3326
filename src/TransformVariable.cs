using UnityEngine;

/// <summary>
/// Asset that stands for one scene transform, so other assets (quests, rewards, finders) can point
/// at it. An asset can't reference a scene object, so the value is set at run time.
/// </summary>
[CreateAssetMenu(fileName = "TransformVariable", menuName = "ScriptableObjects/Variables/Transform Variable")]
public class TransformVariable : ScriptableObject
{
    public Transform Value { get; set; }
}
