/*
 * Looks up the stat's item GUID in the ItemsManager's ItemDataDatabase, found through the scene
 * service locator. It unlocks when that item's type is in the configured list. A missing manager,
 * an unknown GUID or an unlisted type returns false.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "Steam Achievement Item Data", menuName = "ScriptableObjects/Achievement/Steam Achievement Item Data")]
public class SteamAchievementItemData : Achievement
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

        // An empty _itemTypes list never unlocks.
        if (!_itemTypes.Contains(itemData.Type))
            return false;

        _steamCommunicator.SetAchievement(_steamName);

        return true;
    }
}
