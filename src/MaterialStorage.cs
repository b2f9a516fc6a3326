/*
 * ScriptableObject table of MaterialData entries keyed by MaterialType, searched linearly with the
 * first match winning, so a duplicate type hides any later entry. Lookups return null,
 * MaterialType.None or -1 when nothing matches.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class MaterialData
{
    public MaterialType MaterialType;
    public Material[] Materials;
    /// <summary>
    /// Price defaults to -1, the same value that GetPriceOfMaterial returns for a missing type.
    /// </summary>
    public int Price = -1;
    public int ReputationLevel;
}

[CreateAssetMenu(fileName = "Material Storage", menuName = "ScriptableObjects/Material Storage")]
public class MaterialStorage : ScriptableObject
{
    public List<MaterialData> MaterialDatasCollection =
        new List<MaterialData>();

    public Material[] GetMaterials(MaterialType type)
    {
        foreach (var material in MaterialDatasCollection)
        {
            if (material.MaterialType == type)
            {
                return material.Materials;
            }
        }

        return null;
    }

    /// <summary>
    /// Compares only the first material of each entry against the given material's main texture, so
    /// each entry needs at least one material.
    /// </summary>
    public MaterialType GetMaterialType(Material material)
    {
        foreach (var materialData in MaterialDatasCollection)
        {
            if (materialData.Materials[0].mainTexture == material.mainTexture)
            {
                return materialData.MaterialType;
            }
        }

        return MaterialType.None;
    }

    /// <summary>
    /// Uses exact Color equality on each entry's first material, with no tolerance.
    /// </summary>
    public MaterialType GetMaterialType(Color color)
    {
        foreach (var materialData in MaterialDatasCollection)
        {
            if (materialData.Materials[0].color == color)
            {
                return materialData.MaterialType;
            }
        }

        return MaterialType.None;
    }

    public List<MaterialType> GetListOfMaterialType()
    {
        var listOfMaterialTypes = new List<MaterialType>();

        foreach (var materialData in MaterialDatasCollection)
        {
            listOfMaterialTypes.Add(materialData.MaterialType);
        }

        return listOfMaterialTypes;
    }

    /// <summary>
    /// Returns null rather than an empty list for an empty collection; otherwise it returns the
    /// materials of every entry flattened in order.
    /// </summary>
    public List<Material> GetListOfMaterials()
    {
        if (MaterialDatasCollection.Count == 0) return null;

        var listOfMaterials = new List<Material>();

        foreach (var materialData in MaterialDatasCollection)
        {
            listOfMaterials.AddRange(materialData.Materials);
        }

        return listOfMaterials;
    }

    public int GetIndexOfMaterial(MaterialType type)
    {
        int count = 0;
        
        foreach (var materialData in MaterialDatasCollection)
        {
            if (materialData.MaterialType == type) return count;
            
            count++;
        }

        // An unmatched type gives count - 1: the last index, for example 2 for three entries, or
        // -1 when the collection is empty.
        return count - 1;
    }
    
    public int GetPriceOfMaterial(MaterialType type)
    {
        foreach (var materialData in MaterialDatasCollection)
        {
            if (materialData.MaterialType == type)
            {
                return materialData.Price;
            }
        }
        
        return -1;
    }
    
    public int GetReputationLevelOfMaterial(MaterialType type)
    {
        foreach (var materialData in MaterialDatasCollection)
        {
            if (materialData.MaterialType == type)
            {
                return materialData.ReputationLevel;
            }
        }

        return -1;
    }
}
