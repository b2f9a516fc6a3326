/*
 * Quest task that counts matching dismount stats and completes once the count reaches the
 * configured amount; only the count is saved and restored.
 */
using UnityEngine;

/// <summary>
/// The quest task that checks if horse had been dismounted.
/// </summary>
[CreateAssetMenu(fileName = "QuestTask DismountHorse", menuName = "ScriptableObjects/Quests/Tasks/Dismount Horse")]
public class QuestTaskDismountHorse : AQuestTask
{
    [SerializeField] private int _dismountAmount = 0;

    private int _dismountCount = 0;

    public override bool TryCompleteTask(ActionStat actionStat = null)
    {
        if (actionStat && actionStat.Guid == _usedActionStat.Guid)
        {
            _dismountCount++;
            InvokeOnTaskProgress();
        }
        // Checked even without a matching stat, so an amount of 0 or a restored count already at
        // the target completes on the next call; e.g. amount 3 completes on the third match.
        if (_dismountCount >= _dismountAmount)
        {
            ClearOnTaskProgress();
            IsCompleted = true;

            return IsCompleted;
        }

        return IsCompleted;
    }

    public override void Initialize(ASaveQuestTask saveQuestTask)
    {
        _dismountCount = (saveQuestTask as SaveQuestTaskIntValue).Value;
    }

    public override ASaveQuestTask GetQuestTaskSaveData()
    {
        return new SaveQuestTaskIntValue(_dismountCount);
    }
}
