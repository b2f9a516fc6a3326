/*
 * Asset holding a single integer setting, creatable from the Assets create menu.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "Pathfinding Service Settings", menuName = "ScriptableObjects/Pathfinding/Pathfinding Service Settings")]
public class PathfindingServiceSettings : ScriptableObject
{
    public int JumpTag;
}
