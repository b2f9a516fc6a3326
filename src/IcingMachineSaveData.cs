/*
 * Serializable save record of whether the icing machine runs and its icing count.
 */
using System;
using UnityEngine;

[Serializable]
public class IcingMachineSaveData : ItemSaveData
{
    public bool IsWorking;
    public int IcingCount;
}
