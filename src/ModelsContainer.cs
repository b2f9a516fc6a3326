/*
 * Inspector list of shape variants, each a ShapeType with its model, price and reputation level.
 * The list is searched linearly by type or by model name, and the first match wins. Missing
 * entries give null, ShapeType.None or -1.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class Shapes
{
    public ShapeType ShapeType;
    public GameObject Model;
    /// <summary>
    /// Price defaults to -1, the same value that GetPriceOfShape returns for a missing type.
    /// </summary>
    public int Price = -1;
    public int ReputationLevel;
}

public class ModelsContainer : MonoBehaviour
{
    public List<Shapes> Shapes;

    public GameObject GetModel(ShapeType shape)
    {
        foreach (var s in Shapes)
        {
            if (s.ShapeType == shape)
            {
                return s.Model;
            }
        }

        return null;
    }

    public List<ShapeType> GetShapesType()
    {
        List<ShapeType> shapes = new List<ShapeType>();
        
        foreach (var s in Shapes)
        {
            shapes.Add(s.ShapeType);
        }

        return shapes;
    }

    public int GetIndexOfShape(ShapeType type)
    {
        var count = 0;

        foreach (var s in Shapes)
        {
            if (s.ShapeType == type) return count;
            
            count++;
        }

        // An unmatched type gives count - 1, which is the last index, or -1 for an empty list.
        return count - 1;
    }

    public ShapeType GetShapeTypeOfShape(string name)
    {
        foreach (var shape in Shapes)
        {
            // Matches on the GameObject name, which Customizable takes from its first active
            // direct child.
            if (shape.Model.name == name) return shape.ShapeType;
        }

        return ShapeType.None;
    }

    public int GetPriceOfShape(ShapeType shape)
    {
        foreach (var s in Shapes)
        {
            if (s.ShapeType == shape)
            {
                return s.Price;
            }
        }
        
        return -1;
    }
    
    public int GetReputationLevelOfShape(ShapeType shape)
    {
        foreach (var s in Shapes)
        {
            if (s.ShapeType == shape)
            {
                return s.ReputationLevel;
            }
        }

        return -1;
    }
}
