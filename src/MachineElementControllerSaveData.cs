/*
 * Serializable save record holding a machine element controller's float value.
 */
using System;

[Serializable]
public class MachineElementControllerSaveData : ItemSaveData
{
    public float Value;
}
