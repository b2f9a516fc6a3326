/*
 * Stores a parcel's item GUIDs in its save data. The parcel fills new data and receives loaded
 * data before base initialization, and the list starts empty on new instances.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class ParcelSaveData : ItemSaveData
{
    public List<string> ItemsDataGuid = new();
}

public class ParcelSaveService : ItemAdditionalSaveService<ParcelSaveData>
{
    [ServiceLocatorComponent]
    private ParcelFromShop _parcel;

    protected override ParcelSaveData CreateNewData(ItemSaveData data)
    {
        ParcelSaveData update = base.CreateNewData(data);

        update = _parcel.CollectData(update);

        return update;
    }

    public override void Initialize(ItemSaveData save)
    {
        _parcel.Initialize(save as ParcelSaveData);
        base.Initialize(save);
    }
}
