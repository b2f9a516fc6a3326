/*
 * Quest task completed when a stat reports an AI module of the configured function type.
 * TryCompleteTask filters by the task's Guid, then CompareActionStatData matches the function type
 * and sets _complete, which becomes IsCompleted. The flag alone is saved and restored.
 */
using UnityEngine;

/// <summary>
/// The quest task that checks if an ai module of a function type has been attached.
/// </summary>
[CreateAssetMenu(fileName = "QuestTask Install Module", menuName = "ScriptableObjects/Quests/Tasks/Install Module")]
public class QuestTaskInstallModule : AQuestTask
{
    [SerializeField] private AIFunctionType _functionType;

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

        // Stats with other Guids return the current IsCompleted; a matching stat with another
        // function type returns false.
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
        AIFunctionTypeActionStatData aIFunctionTypeActionStatData = data as AIFunctionTypeActionStatData;

        // Data of any other type fails the cast and counts as no match.
        if (aIFunctionTypeActionStatData == null)
        {
            return false;
        }

        if (_functionType != aIFunctionTypeActionStatData.FunctionType)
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
        // Restores IsCompleted alongside _complete, so a loaded task is complete without waiting
        // for a new stat.
        _complete = saveQuestTaskBool.Value;
        IsCompleted = _complete;
    }

    public override ASaveQuestTask GetQuestTaskSaveData()
    {
        return new SaveQuestTaskBoolValue(_complete);
    }
}
