/*
 * Unlocks only for maintenance controller stat data whose controller is present and reports
 * FullyRepaired. Partial repair, a null controller or other data types return false.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "Steam Achievement", menuName = "ScriptableObjects/Achievement/Steam Achievement Repair")]
public class SteamAchievementRepair : Achievement
{
    public override bool TryPerform(ActionStat executedActionStat, AActionStatData statData = null)
    {
        if (!base.TryPerform(executedActionStat))
            return false;

        if (statData is not MaintenanceControllerStatData stat)
            return false;

        if (stat.Controller == null)
            return false;

        if (!stat.Controller.FullyRepaired)
            return false;

        _steamCommunicator.SetAchievement(_steamName);

        return true;
    }
}
