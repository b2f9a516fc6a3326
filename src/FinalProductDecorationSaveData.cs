/// <summary>
/// Serializable snapshot of a decoration that stores the item's GUID instead of the item itself, so
/// FinalProductDecoration can look the item up again when loading.
/// </summary>
[System.Serializable]
public class FinalProductDecorationSaveData
{
    public string ItemDataGUID;
    public int Amount;

    public FinalProductDecorationSaveData(string itemDataGUID, int amount)
    {
        ItemDataGUID = itemDataGUID;
        Amount = amount;
    }

    public FinalProductDecorationSaveData(FinalProductDecoration finalProductDecoration)
    {
        ItemDataGUID = finalProductDecoration.ItemData.Guid;
        Amount = finalProductDecoration.Amount;
    }
}
