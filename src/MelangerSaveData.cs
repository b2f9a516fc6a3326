/*
 * Serializable save record storing whether the melanger is working.
 */
using System;

[Serializable]
public class MelangerSaveData : ItemSaveData
{
    public bool IsWorking;
}
