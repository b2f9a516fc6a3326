/*
 * The stat counterpart of SteamAchievement: each accepted base check adds 1 to the Steam stat
 * named _steamName, and statData is not read.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "Steam Stat", menuName = "ScriptableObjects/Achievement/Steam Stat")]
public class SteamStat : Achievement
{
    public override bool TryPerform(ActionStat executedActionStat, AActionStatData statData = null)
    {
        if (!base.TryPerform(executedActionStat))
            return false;

        _steamCommunicator.AddToStat(_steamName, 1);

        return true;
    }
}
