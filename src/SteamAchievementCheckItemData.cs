/*
 * Unlocks when the base check passes and the stat data refers, by GUID, to the same ItemData as
 * the configured asset. Other stat data types or another GUID return false.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "Steam Achievement", menuName = "ScriptableObjects/Achievement/Steam Achievement Check Item Data")]
public class SteamAchievementCheckItemData : Achievement
{
    [SerializeField] private ItemData _itemData;

    public override bool TryPerform(ActionStat executedActionStat, AActionStatData statData = null)
    {
        if (!base.TryPerform(executedActionStat))
            return false;

        if (statData is not ItemDataActionStatData stat)
            return false;

        if (stat.ItemDataGuid != _itemData.Guid)
            return false;

        _steamCommunicator.SetAchievement(_steamName);

        return true;
    }
}
