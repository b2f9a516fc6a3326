/*
 * Unlocks only when the base check passes and the stat data is AIFunctionTypeActionStatData whose
 * FunctionType equals the configured one. Any other data type or a different function returns
 * false without setting it.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "Steam Achievement", menuName = "ScriptableObjects/Achievement/Steam Achievement AI Unlock Type")]
public class SteamAchievementAIUnlockType : Achievement
{
    [SerializeField] private AIFunctionType _functionType;

    public override bool TryPerform(ActionStat executedActionStat, AActionStatData statData = null)
    {
        if (!base.TryPerform(executedActionStat))
            return false;

        if (statData is not AIFunctionTypeActionStatData stat)
            return false;

        if (_functionType != stat.FunctionType)
            return false;

        _steamCommunicator.SetAchievement(_steamName);

        return true;
    }
}
