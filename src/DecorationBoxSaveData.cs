/*
 * Serializable save record holding a decoration box's amount as an integer.
 */
using System;

[Serializable]
public class DecorationBoxSaveData : ItemSaveData
{
    public int Amount;
}
