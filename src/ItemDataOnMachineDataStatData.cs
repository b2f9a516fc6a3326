using System;

/// <summary>
/// An item put on a machine's spot: the item's and the machine's item data Guids.
/// </summary>
[Serializable]
public class ItemDataOnMachineDataStatData : AActionStatData
{
    public string ItemDataGuid;
    public string MachineDataGuid;

    public ItemDataOnMachineDataStatData(string itemDataGuid, string machineDataGuid)
    {
        ItemDataGuid = itemDataGuid;
        MachineDataGuid = machineDataGuid;
    }
}
