/*
 * Wall save data adds only a material ID to item data.
 */
using System;
public class WallSaveService : ItemAdditionalSaveService<WallSaveData>

{
}
[Serializable]
public class WallSaveData : ItemSaveData
{
    public int MaterialID;
}
