/*
 * Serializable pairing of a scene transform with item data, editable in the inspector.
 */
using UnityEngine;

[System.Serializable]
public class TargetsForAnimation
{
    public Transform target;
    public ItemData item;

    public TargetsForAnimation()
    {
    }
}
