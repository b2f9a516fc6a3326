/*
 * Serializable description of one placeable shape type: its prefab, icon, required reputation
 * level, a place cost from 1 to 10, and the Guid that saved layouts use to find it.
 */
using UnityEngine;
using JetBrains.Annotations;
using Sirenix.OdinInspector;
using Sirenix.Serialization;
using SaveSystem;
using I2.Loc;
[System.Serializable]
public class DesignShapeInfo
{
    public ChocolateDesignShapeType ChocolateDesignShapeType;
    public ChocolateDesignShape ShapePrefab;
    public Sprite Icon;
    [Range(0, 5)] public int ReputationLevel;

    [SerializeField] public string Guid;

    public void SetGuid()
    {
        // Keeps an existing Guid, so layouts saved with it still resolve.
        if (!string.IsNullOrEmpty(Guid)) return;
        Guid = System.Guid.NewGuid().ToString();
    }

    [Range(1, 10)]
    public int PlaceCost = 1;

    private bool _guidIsEmpty => string.IsNullOrEmpty(Guid);
}
