/*
 * Serializable save record holding the ash pit's current ash amount.
 */
using System;

[Serializable]
public class AshPitSaveData : ItemSaveData
{
    public int CurrentAshAmount;
}
