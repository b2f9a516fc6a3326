/*
 * Counts items by type. It resolves the stat's item GUID through the ItemsManager found in the
 * scene service locator. It adds 1 to the Steam stat only when the item's type is in the
 * configured list. A missing manager, an unknown GUID or an unlisted type adds nothing and returns
 * false.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "Steam Stat Item Type", menuName = "ScriptableObjects/Achievement/Steam Stat Item Type")]
public class SteamStatItemType : Achievement
{
    [SerializeField] private List<ItemType> _itemTypes = new();

    public override bool TryPerform(ActionStat executedActionStat, AActionStatData statData = null)
    {
        if (!base.TryPerform(executedActionStat))
            return false;

        if (statData is not ItemDataActionStatData stat)
            return false;

        if (!SceneServiceLocator.Instance.TryGetServiceLocatorComponent(out ItemsManager itemsManager, false, true))
            return false;

        ItemData itemData = itemsManager.ItemDataDatabase.GetEntry(stat.ItemDataGuid);

        if (itemData == null)
            return false;

        // With an empty _itemTypes list nothing is ever counted.
        if (!_itemTypes.Contains(itemData.Type))
            return false;

        _steamCommunicator.AddToStat(_steamName, 1);

        return true;
    }
}
