/*
 * Per-object wrapper around a MaterialStorage asset that forwards lookups. Only
 * GetMaterialType(Material) adds logic. With _materialsHaveSameTexture set, it matches by material
 * color, since matching by main texture would return the first entry for every variant that shares
 * one texture. Otherwise it matches by main texture.
 */
using UnityEngine;
using System.Collections.Generic;

public class CustomizationContainer : MonoBehaviour
{
    [SerializeField] private MaterialStorage _materialStorage;

    [SerializeField] private bool _materialsHaveSameTexture;

    public Material[] GetMaterials(MaterialType type)
    {
        return _materialStorage.GetMaterials(type);
    }

    public List<MaterialType> GetMaterialType()
    {
        return _materialStorage.GetListOfMaterialType();
    }

    public List<Material> GetListOfMaterials()
    {
        return _materialStorage.GetListOfMaterials();
    }

    public MaterialType GetMaterialType(Material material)
    {
        if (_materialsHaveSameTexture)
        {
            return _materialStorage.GetMaterialType(material.color);
        }
        else
        {
            return _materialStorage.GetMaterialType(material);
        }
    }

    public int GetIndexOfMaterial(MaterialType type)
    {
        return _materialStorage.GetIndexOfMaterial(type);
    }
    
    public int GetPriceOfMaterial(MaterialType type)
    {
        return _materialStorage.GetPriceOfMaterial(type);
    }

    public int GetReputationLevelOfMaterial(MaterialType type)
    {
        return _materialStorage.GetReputationLevelOfMaterial(type);
    }
}
