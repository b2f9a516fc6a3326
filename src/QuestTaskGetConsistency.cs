/*
 * Quest task that counts stats reporting the configured ingredient with the configured
 * consistency, and completes when the count reaches _amount. CompareActionStatData does the
 * matching and counting, and TryCompleteTask filters stats by Guid and promotes _complete to
 * IsCompleted. Only the completion flag is saved.
 */
using UnityEngine;

/// <summary>
/// The quest task that checks if an ingredient with a consistency has been added into the Stirring Pot.
/// </summary>
[CreateAssetMenu(fileName = "QuestTask Get Consistency", menuName = "ScriptableObjects/Quests/Tasks/Get Consistency")]
public class QuestTaskGetConsistency : AQuestTask
{
    [SerializeField] private IngredientType _ingredient;
    [SerializeField] private Consistency _consistency;
    /// <summary>
    /// Set only here, so the target is 1 and the first matching stat completes the task.
    /// </summary>
    private int _amount = 1;
    /// <summary>
    /// Not serialized and never assigned, so it stays false and GetCounter returns an empty string.
    /// </summary>
    private bool _showCounter;

    private bool _complete;
    private int _count;

    public override void ForceCompleteTask()
    {
        _complete = true;
        _count = _amount;
        InvokeOnTaskProgress();

        base.ForceCompleteTask();
    }

    public override bool TryCompleteTask(ActionStat actionStat = null)
    {
        if (actionStat == null)
        {
            return false;
        }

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
        ConsistencyActionStatData consistencyStat = data as ConsistencyActionStatData;

        if (consistencyStat == null)
        {
            return false;
        }

        // Both consistency and ingredient must match; a mismatch returns false without counting.
        if (consistencyStat.Consistency != _consistency)
        {
            return false;
        }

        if (consistencyStat.Ingredient != _ingredient)
        {
            return false;
        }

        _count++;

        _complete = _count >= _amount;

        InvokeOnTaskProgress();

        // Returns true for any match, even before the target is reached, so TryCompleteTask checks
        // _complete separately.
        return true;
    }

    public override void Initialize(ASaveQuestTask saveQuestTask)
    {
        _complete = (saveQuestTask as SaveQuestTaskBoolValue).Value;
        IsCompleted = _complete;
    }

    public override string GetCounter()
    {
        if (!_showCounter)
            return "";

        return $"({_count}/{_amount})";
    }

    public override ASaveQuestTask GetQuestTaskSaveData()
    {
        return new SaveQuestTaskBoolValue(_complete);
    }
}
