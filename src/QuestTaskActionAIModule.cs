/*
 * Quest task that completes once a configured AI function is unlocked, checked whenever the task's
 * own action stat arrives. TryCompleteTask filters stats by Guid, then CompareActionStatData asks
 * the scene's AIUpgradeManager about the function and ignores the stat's data. A positive answer
 * sets _complete, which TryCompleteTask turns into IsCompleted. The completion flag and the
 * counter are saved together as a group and restored by Initialize.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The quest task that checks if an ai function has been unlocked.
/// </summary>
[CreateAssetMenu(fileName = "QuestTask Action AI Module", menuName = "ScriptableObjects/Quests/Tasks/Action AI Module")]
public class QuestTaskActionAIModule : AQuestTask
{
    [SerializeField] private int _amount = 1;
    [SerializeField] private AIFunctionType _functionType;
    [SerializeField] private bool _showCounter;

    private bool _complete;
    private int _count;

    public override void ForceCompleteTask()
    {
        _complete = true;
        // Filling the counter makes GetCounter show full progress, e.g. "(1/1)" for an amount of
        // 1.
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

        // Stats with other Guids are ignored and the current IsCompleted is returned; a matching
        // stat whose check fails returns false.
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
        if (!SceneServiceLocator.Instance.TryGetServiceLocatorComponent(out AIUpgradeManager aiUpgradeManager))
        {
            return false;
        }

        if (!aiUpgradeManager.IsFunctionUnlocked(_functionType))
        {
            return false;
        }

        _complete = true;
        InvokeOnTaskProgress();

        return _complete;
    }

    public override void Initialize(ASaveQuestTask saveQuestTask)
    {
        // Only a group save is read. Its items are matched by type, so their order in the list
        // does not matter, and any other save type leaves the state untouched.
        if (saveQuestTask is SaveQuestTaskGroupValue saveQuestTaskGroup)
        {
            if (saveQuestTaskGroup.Value != null && saveQuestTaskGroup.Value.Count > 0)
            {
                foreach (ASaveQuestTask task in saveQuestTaskGroup.Value)
                {
                    if (task is SaveQuestTaskBoolValue saveQuestTaskBool)
                    {
                        _complete = saveQuestTaskBool.Value;
                        IsCompleted = _complete;
                    }
                    else if (task is SaveQuestTaskIntValue saveQuestTaskInt)
                    {
                        _count = saveQuestTaskInt.Value;
                    }
                }
            }
        }
    }

    public override string GetCounter()
    {
        if (!_showCounter)
            return "";

        return $"({_count}/{_amount})";
    }

    public override ASaveQuestTask GetQuestTaskSaveData()
    {
        return new SaveQuestTaskGroupValue(new List<ASaveQuestTask>()
        {
            new SaveQuestTaskBoolValue(_complete),
            new SaveQuestTaskIntValue(_count)
        });
    }
}
