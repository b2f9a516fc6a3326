/*
 * ScriptableObject asset, created from the asset menu, that holds a single parentCard string.
 */
using UnityEngine;
using Sirenix.OdinInspector;

[CreateAssetMenu(fileName = "VisualDebugData", menuName = "ScriptableObjects/Debug/VisualDebug/VisualDebugData")]
public class VisualDebugData : SerializedScriptableObject
{
    public string parentCard;
}
