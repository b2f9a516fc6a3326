/*
 * Keeps the Steam stat as a running maximum of the int values reported. Example: stored 5 and
 * value 7 sets 7; value 3 returns false; an equal value rewrites the same number and returns true.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "Steam Stat Setup Int", menuName = "ScriptableObjects/Achievement/Steam Stat Setup Int")]
public class SteamStatSetupInt : Achievement
{
    public override bool TryPerform(ActionStat executedActionStat, AActionStatData statData = null)
    {
        if (!base.TryPerform(executedActionStat))
            return false;

        if (statData is not IntActionStatData stat)
            return false;

        if (_steamCommunicator.GetIntStat(_steamName) > stat.Value)
            return false;

        _steamCommunicator.SetStat(_steamName, stat.Value);

        return true;
    }
}
