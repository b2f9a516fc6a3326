using System;

/// <summary>
/// The item put into a slot, by its item data Guid.
/// </summary>
[Serializable]
public class ItemSlotChangedStatData : AActionStatData
{
    public string ItemDataGuid;

    public ItemSlotChangedStatData(string itemDataGuid)
    {
        ItemDataGuid = itemDataGuid;
    }
}
