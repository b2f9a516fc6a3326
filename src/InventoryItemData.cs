/*
 * Inventory item asset with a name, sprite icon and an amount the inspector limits to 1 through
 * 100.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "Inventory Item Data", menuName = "ScriptableObjects/Items/Inventory Item Data")]
public class InventoryItemData : ScriptableObject
{
    public string Name;
    public Sprite Icon;
    [Range(1, 100)] public int Amount;
}
