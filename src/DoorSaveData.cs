/*
 * Serializable save record storing whether a door is open.
 */
using System;

[Serializable]
public class DoorSaveData : ItemSaveData
{
    public bool IsOpen;
}
