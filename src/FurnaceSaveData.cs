/*
 * Serializable save record of furnace running state, fuel list and minutes worked.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class FurnaceSaveData : ItemSaveData
{
    public bool IsWorking;
    public List<IngredientFuelSaveData> Fuel = new List<IngredientFuelSaveData>();
    public int FurnaceMinutesWork;
}
