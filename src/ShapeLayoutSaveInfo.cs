/*
 * Serializable record of one saved design: a name that can come from a localized string, the base
 * chocolate's guid and type, a default flag and the list of placed shapes.
 */
using System.Collections.Generic;
using UnityEngine;
using JetBrains.Annotations;
using Sirenix.OdinInspector;
using Sirenix.Serialization;
using SaveSystem;
using I2.Loc;

[System.Serializable]
[CanBeNull]
public class ShapeLayoutSaveInfo
{
    public LocalizedString LocalizedName;
    public string ShapeName;
    public string BaseGuid;
    public BaseShape BaseShapeType;
    public bool IsDefault;
    public List<ShapeSaveInfo> Shapes = new List<ShapeSaveInfo>();

    public void SetNameByLocalized()
    {
        // An empty localized name leaves ShapeName unchanged.
        if (string.IsNullOrEmpty(LocalizedName)) return;
        ShapeName = LocalizedName;
    }

    public ShapeLayoutSaveInfo()
    {

    }

    /// <summary>
    /// Makes a new list that holds the same ShapeSaveInfo objects; LocalizedName is not copied.
    /// </summary>
    public ShapeLayoutSaveInfo(ShapeLayoutSaveInfo shapeLayoutSaveInfo)
    {
        ShapeName = shapeLayoutSaveInfo.ShapeName;
        Shapes = new List<ShapeSaveInfo>(shapeLayoutSaveInfo.Shapes);
        BaseGuid = shapeLayoutSaveInfo.BaseGuid;
        BaseShapeType = shapeLayoutSaveInfo.BaseShapeType;
        IsDefault = shapeLayoutSaveInfo.IsDefault;
    }

    public void AddShape(ShapeSaveInfo shape)
    {
        Shapes.Add(shape);
    }

    public void RemoveShape(ShapeSaveInfo shape)
    {
        Shapes.Remove(shape);
    }

    public void ClearShapes()
    {
        Shapes.Clear();
    }

    /// <summary>
    /// With 5 shapes and amount 2, two random indices are removed from the shrinking list; an
    /// amount at or above the count clears everything, and zero or a negative amount does nothing.
    /// </summary>
    public void RemoveRandomShapes(int amount)
    {
        if (Shapes.Count <= 0) return;

        if (amount <= 0) return;

        if (amount >= Shapes.Count)
        {
            Shapes.Clear();
            return;
        }
        for (int i = 0; i < amount; i++)
        {
            Shapes.RemoveAt(Random.Range(0, Shapes.Count));
        }
    }
}
