/*
 * Serializable inventory state: the selected slot index and a list of slot save entries that
 * starts empty.
 */
using System.Collections.Generic;

[System.Serializable]
public class InventorySaveInfo : IInventoryInfo
{
    public int SelectedSlot { get; set; }

    public List<ItemSlotSaveInfo> InventoryItemSlotSaveInfos { get; set;} = new();
}
