/*
 * Quest task completed when a matching stat carries the configured conversation name; the finished
 * flag is the only saved state.
 */
using UnityEngine;

/// <summary>
/// The quest task that checks if a conversation has been finished.
/// </summary>
[CreateAssetMenu(fileName = "QuestTask FinishConversation", menuName = "ScriptableObjects/Quests/Tasks/Finish Conversation")]
public class QuestTaskFinishConversation : AQuestTask
{
    [SerializeField] private string _conversationName = null;

    private bool _conversationFinished = false;

    public override bool TryCompleteTask(ActionStat actionStat = null)
    {
        // Skips all checks once the task is both finished and marked complete.
        if (_conversationFinished && IsCompleted)
            return true;

        // The name is compared exactly, case included.
        if (actionStat && actionStat.Guid == _usedActionStat.Guid && (actionStat.Data as StringActionStatData).Value == _conversationName)
        {
            InvokeOnTaskProgress();
            _conversationFinished = true;
        }

        // A flag restored as true by Initialize completes the task on the next call, even when
        // that call has no stat.
        if (_conversationFinished)
        {
            ClearOnTaskProgress();
            IsCompleted = true;
        }

        return IsCompleted;
    }

    public override void Initialize(ASaveQuestTask saveQuestTask)
    {
        _conversationFinished = (saveQuestTask as SaveQuestTaskBoolValue).Value;

    }

    public override ASaveQuestTask GetQuestTaskSaveData()
    {
        return new SaveQuestTaskBoolValue(_conversationFinished);

    }
}
