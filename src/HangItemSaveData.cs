/*
 * Serializable save record storing whether an item is hanging.
 */
using System;

[Serializable]
public class HangItemSaveData : ItemSaveData
{
    public bool IsHang;
}
