/*
 * Serializable record of one inventory slot: its ID and GUID strings. The constructor stores the
 * given list itself, not a copy.
 */
using System.Collections.Generic;

[System.Serializable]
public class ItemSlotSaveInfo
{
    public List<string> Guids;
    public int SlotID;

    public ItemSlotSaveInfo(List<string> guidsInSlots, int slotID)
    {
        Guids = guidsInSlots;
        SlotID = slotID;
    }
}
