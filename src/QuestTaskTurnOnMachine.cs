/*
 * A quest task that completes on the first action stat under the used stat's Guid whose item data
 * Guid matches the configured machine item. There is no counter, so GetCounter always returns an
 * empty string. Only the completion flag is saved and restored.
 */
using System;
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.Events;

[CreateAssetMenu(fileName = "QuestTask Turn On Machine", menuName = "ScriptableObjects/Quests/Tasks/ Turn On Machine")]
public class QuestTaskTurnOnMachine : AQuestTask
{
    [SerializeField] private ItemData _itemData;
    private bool _complete;

    public override void ForceCompleteTask()
    {
        _complete = true;
        InvokeOnTaskProgress();

        base.ForceCompleteTask();
    }

    public override bool TryCompleteTask(ActionStat actionStat = null)
    {
        if (actionStat == null) return false;

        if (actionStat.Guid == _usedActionStat.Guid)
        {
            if (!CompareActionStatData(actionStat.Data)) return false;
            // Progress is raised before ClearOnTaskProgress, since the single matching stat is
            // both the only progress step and the completion.
            InvokeOnTaskProgress();
            ClearOnTaskProgress();

            _complete = true;
            IsCompleted = true;
        }

        return IsCompleted;
    }

    public override bool CompareActionStatData(AActionStatData data = null)
    {
        if (data is not ItemDataActionStatData bought) return false;

        if (bought.ItemDataGuid != _itemData.Guid) return false;

        return true;
    }

    public override string GetCounter() => "";

    public override void Initialize(ASaveQuestTask saveQuestTask)
    {
        _complete = ((SaveQuestTaskBoolValue)saveQuestTask).Value;
        IsCompleted = _complete;
    }

    public override ASaveQuestTask GetQuestTaskSaveData()
    {
        return new SaveQuestTaskBoolValue(_complete);
    }
}
