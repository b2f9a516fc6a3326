using System;

/// <summary>
/// The item an action was done with or on, by its item data Guid.
/// </summary>
[Serializable]
public class ItemDataActionStatData : AActionStatData
{
    public string ItemDataGuid;

    public ItemDataActionStatData(string itemDataGuid)
    {
        ItemDataGuid = itemDataGuid;
    }
}
