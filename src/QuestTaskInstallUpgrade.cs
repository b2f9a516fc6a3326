/*
 * Quest task completed when a stat reports installing the configured upgrade type.
 * CompareActionStatData matches the type and sets _complete, and TryCompleteTask then marks
 * IsCompleted. ForceCompleteTask sets the same flag directly, and only that flag is saved.
 */
using UnityEngine;

/// <summary>
/// The quest task that checks if the upgrade has been installed.
/// </summary>
[CreateAssetMenu(fileName = "QuestTask Install Upgrade", menuName = "ScriptableObjects/Quests/Tasks/Install Upgrade")]
public class QuestTaskInstallUpgrade : AQuestTask
{
    [SerializeField] private UnlockType _unlockType;

    private bool _complete;

    public override void ForceCompleteTask()
    {
        _complete = true;
        InvokeOnTaskProgress();

        base.ForceCompleteTask();
    }

    public override bool TryCompleteTask(ActionStat actionStat = null)
    {
        if (actionStat == null)
        {
            return false;
        }

        // A stat with another Guid returns the current IsCompleted; a matching one with another
        // upgrade type returns false.
        if (actionStat.Guid == _usedActionStat.Guid)
        {
            if (!CompareActionStatData(actionStat.Data))
            {
                return false;
            }

            if (_complete)
            {
                ClearOnTaskProgress();
                IsCompleted = true;
            }
        }

        return IsCompleted;
    }

    public override bool CompareActionStatData(AActionStatData data = null)
    {
        UpgradeTypeStatData upgradeTypeData = data as UpgradeTypeStatData;

        // Non-upgrade data fails the cast and is rejected.
        if (upgradeTypeData == null)
        {
            return false;
        }

        if (_unlockType != upgradeTypeData.UnlockType)
        {
            return false;
        }

        _complete = true;
        InvokeOnTaskProgress();

        return _complete;
    }

    public override void Initialize(ASaveQuestTask saveQuestTask)
    {
        SaveQuestTaskBoolValue saveQuestTaskBool = saveQuestTask as SaveQuestTaskBoolValue;
        _complete = saveQuestTaskBool.Value;
        // A loaded true flag marks the task complete at once, without a new stat.
        IsCompleted = _complete;
    }

    public override ASaveQuestTask GetQuestTaskSaveData()
    {
        return new SaveQuestTaskBoolValue(_complete);
    }
}
