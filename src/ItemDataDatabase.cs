/*
 * Asset database of ItemData built on DatabaseElement; its GetPath override only logs a message
 * and returns a new empty list.
 */
using System;
using System.Collections.Generic;
using Sirenix.OdinInspector;
using Sirenix.Utilities;
using UnityEngine;
using UnityEngine.Serialization;

[CreateAssetMenu(fileName = "Item Data Database", menuName = "ScriptableObjects/Items/Item Data Database")]
public class ItemDataDatabase : DatabaseElement<ItemData>
{
    public override List<String> GetPath()
    {
        Debug.Log("Log path not available in this script");
        return new List<String>();
    }
}
