/*
 * Serializable grouping of an ItemData, a MaterialStorage and a list of part objects.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class CustomParts
{
    public ItemData ItemData;
    public MaterialStorage MaterialStorage;
    public List<GameObject> Parts;
}
