/*
 * Quest task that counts matching feed stats and completes when the count reaches the configured
 * amount; the count alone is saved and restored.
 */
using UnityEngine;

/// <summary>
/// The quest task that checks if horse has been fed.
/// </summary>
[CreateAssetMenu(fileName = "QuestTask FeedHorse", menuName = "ScriptableObjects/Quests/Tasks/Feed Horse")]
public class QuestTaskFeedHorse : AQuestTask
{
    [SerializeField] private int _feedAmount = 0;

    private int _feedCount = 0; 

    public override bool TryCompleteTask(ActionStat actionStat = null)
    {
        if (actionStat && actionStat.Guid == _usedActionStat.Guid)
        {
            _feedCount++;
            InvokeOnTaskProgress();
        }
        // Evaluated on every call, so an amount of 0 completes immediately; e.g. with amount 2,
        // the second matching stat completes it.
        if (_feedCount >= _feedAmount)
        {
            ClearOnTaskProgress();
            IsCompleted = true;
        }
        return IsCompleted;
    }

    public override void Initialize(ASaveQuestTask saveQuestTask)
    {
        _feedCount = (saveQuestTask as SaveQuestTaskIntValue).Value;
    }

    public override ASaveQuestTask GetQuestTaskSaveData()
    {
        return new SaveQuestTaskIntValue(_feedCount);
    }
}
