/*
 * Serializable save record holding a maintenance element's float value.
 */
using System;

[Serializable]
public class MaintenanceElementSaveData : ItemSaveData
{
    public float Value;
}
