using System;

/// <summary>
/// One saved item: the item asset it comes from (to re-create it), its save GUID and where it
/// stood. Item save services extend it with their own fields.
/// </summary>
[Serializable]
public class ItemSaveData
{
    public string ItemDataGuid;
    public string GUID;
    public SaveVector3 Position;
    public SaveQuaternion Rotation;
}
