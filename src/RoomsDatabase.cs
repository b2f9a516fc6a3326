/*
 * Serializable data for room customization: shop entries, per-type prices, and a per-room list of
 * customizable objects with helpers that filter it by object type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[Serializable]
public class CustomShopObject
{
    public Room Room;
    public CustomizableObjectType ObjectType;
    public int Price;
    public int ReputationLevel;

    public CustomShopObject(Room room, CustomizableObjectType objectType, int price, int reputationLevel)
    {
        Room = room;
        ObjectType = objectType;
        Price = price;
        ReputationLevel = reputationLevel;
    }


}

[Serializable]
public class CustomObjectPrice
{
    public CustomizableObjectType ObjectType;
    /// <summary>
    /// Range limits the value set in the inspector to 0–50000.
    /// </summary>
    [Range(0, 50000)] public int Price;
}


[Serializable]
public class RoomsDatabase
{
    public Room Room;
    public List<Customizable> ObjectsToCustomize;

    /// <summary>
    /// Collects the type of each non-null entry, then removes repeats, giving one element per type
    /// present. Null entries are logged and skipped.
    /// </summary>
    public List<CustomizableObjectType> GetDistinctListOfAvailableTypesObjects()
    {
        List<CustomizableObjectType> list = new List<CustomizableObjectType>();
        foreach (var item in ObjectsToCustomize)
        {
            if (item == null)
            {
                Debug.Log($"Element {item} is null" + " => CustomizationManager.GetDistinctListOfAvailableTypesObjects()");
                continue;
            }

            list.Add(item.CustomizableObjectType);
        }
        list = list.Distinct().ToList();
        return list;
    }

    /// <summary>
    /// Matches by comparing the enum value's name with objectType, so the comparison is exact and
    /// case-sensitive. A string that names no enum value yields an empty list.
    /// </summary>
    public List<Customizable> GetListOfAvailableTypesObjects(string objectType)
    {
        List<Customizable> list = new List<Customizable>();
        foreach (var item in ObjectsToCustomize)
        {
            if (item == null)
            {
                Debug.Log($"Element {objectType} is null" + " => CustomizationManager.GetListOfAvailableTypesObjects(objectType)");
                continue;
            }

            if (item.CustomizableObjectType.ToString() == objectType) 
                list.Add(item);
        }

        return list;
    }
}
