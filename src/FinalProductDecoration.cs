/// <summary>
/// Pairs an item definition with a count, used as a decoration on a final product. It can be built
/// empty, from save data by looking the item up by GUID, from an item with or without an amount, or
/// as a copy of another decoration. Afterwards the count moves up or down by one.
/// </summary>
[System.Serializable]
public class FinalProductDecoration
{
    [field: UnityEngine.SerializeField] public ItemData ItemData { get; set; }
    [field: UnityEngine.SerializeField] public int Amount { get; set; }

    public FinalProductDecoration()
    {
    }

    public FinalProductDecoration(FinalProductDecorationSaveData saveData)
    {
        // If the scene has no ItemsManager, the object stays empty, with ItemData null and Amount
        // 0.
        if (!SceneServiceLocator.Instance.TryGetServiceLocatorComponent(out ItemsManager itemsManager, false, true)) return;

        ItemData = itemsManager.ItemDataDatabase.GetEntry(saveData.ItemDataGUID);
        Amount = saveData.Amount;
    }

    /// <summary>
    /// A call with a single ItemData argument binds here rather than to the overload with the
    /// optional amount, so Amount stays 0.
    /// </summary>
    public FinalProductDecoration(ItemData itemData)
    {
        if (itemData == null) return;

        ItemData = itemData;
    }

    public FinalProductDecoration(ItemData itemData, int amount = 0)
    {
        if (itemData == null) return;

        ItemData = itemData;
        Amount = amount;
    }

    public FinalProductDecoration(FinalProductDecoration finalProductDecoration)
    {
        if (finalProductDecoration == null) return;

        ItemData = finalProductDecoration.ItemData;
        Amount = finalProductDecoration.Amount;
    }

    public void AddAmount()
    {
        Amount++;
    }

    public void SubtractAmount()
    {
        Amount--;

        // Clamps at zero, so subtracting from 0 leaves 0 rather than -1.
        if (Amount < 0)
            Amount = 0;
    }
}
