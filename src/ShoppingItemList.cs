/*
 * One shop entry: item data, a price the inspector limits to 0–500, and the prefab spawned on
 * purchase.
 */
using UnityEngine;

[System.Serializable]
public class ShoppingItemList
{
    public ItemData itemData;
    [Range(0f, 500f)]
    public int price;
    public GameObject prefab;
}
