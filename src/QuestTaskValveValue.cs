/*
 * A quest task that completes when the valve feeding a configured machine is set past, below or at
 * a target percentage. The parameterless Initialize finds the scene's PowerManager, then takes
 * from the PowerDistributor the valve whose machine's item data matches Machine. Without that
 * valve, TryCompleteTask and CompareActionStatData both return false. On a stat under the used
 * Guid, TryCompleteTask reads the valve's normalized value as a percentage, stores it as the
 * counter and tests it against _amount according to Comparison. The completion flag and the
 * percentage are saved as a group.
 */
using System.Collections.Generic;
using Sirenix.OdinInspector;
using UnityEngine;

[CreateAssetMenu(fileName = "QuestTask ValveValue", menuName = "ScriptableObjects/Quests/Tasks/Valve Value")]
public class QuestTaskValveValue : AQuestTask
{
    [SerializeField] private int _amount = 1;
    [SerializeField] private ComparisonType Comparison = ComparisonType.IsGreaterOrEqual;
    [SerializeField] private ItemData Machine;
    [SerializeField] private bool _showCounter = false;
    private bool _complete;
    PowerManager _powerManager;
    Valve _valve;
    private float _count;

    public override void ForceCompleteTask()
    {
        _complete = true;
        _count = _amount;

        InvokeOnTaskProgress();

        base.ForceCompleteTask();
    }

    public override bool TryCompleteTask(ActionStat actionStat = null)
    {
        if (actionStat == null) return false;
        // With no valve there is nothing to read, so the stat is ignored.
        if (_valve == null) return false;

        if (actionStat.Guid == _usedActionStat.Guid)
        {
            // The value is scaled by 100 so it compares with _amount as a percentage: a normalized
            // 0.42 gives 42.
            _count = _valve.Controller.Value.NormalizedValue() * 100;
            // Uses a half-point tolerance. With _amount 50, a value of 49.5 or more completes both
            // greater comparisons, and 50.5 or less completes both lesser ones. IsEqual needs an
            // exact float match with no tolerance.
            if (Comparison == ComparisonType.IsGreaterOrEqual || Comparison == ComparisonType.IsGreater)
                _complete = _count >= _amount - 0.5f;
            else if (Comparison == ComparisonType.IsLessOrEqual || Comparison == ComparisonType.IsLess)
                _complete = _count <= _amount + 0.5f;
            else if (Comparison == ComparisonType.IsEqual)
                _complete = _count == _amount;
            
            // Progress is raised on every stat under the used Guid, complete or not, so the shown
            // counter follows each valve change.
            InvokeOnTaskProgress();
            
            if (_complete)
            {
                ClearOnTaskProgress();
                
                IsCompleted = true;
            }
        }
        return IsCompleted;
    }

    public override void Initialize(ASaveQuestTask saveQuestTask)
    {
        // A save that is not a non-empty group leaves the defaults untouched instead of throwing.
        if (saveQuestTask is not SaveQuestTaskGroupValue taskGroupValue || taskGroupValue.Value == null || taskGroupValue.Value.Count <=0) return;

        // Both int and float counts are read, so saves holding either type restore the percentage,
        // while GetQuestTaskSaveData always writes a float.
        foreach (var task in taskGroupValue.Value)
        {
            if (task is SaveQuestTaskBoolValue)
            {
                _complete = ((SaveQuestTaskBoolValue)task).Value;
                IsCompleted = _complete;
            }
            else if (task is SaveQuestTaskIntValue)
                _count = ((SaveQuestTaskIntValue)task).Value;
            else if (task is SaveQuestTaskFloatValue)
                _count = ((SaveQuestTaskFloatValue)task).Value;
        }
    }

    /// <summary>
    /// Resolves the distributor's valve feeding Machine, and returns quietly when the scene has no
    /// PowerManager.
    /// </summary>
    public override void Initialize()
    {
        SceneServiceLocator.Instance.TryGetServiceLocatorComponent(out _powerManager);
        if (_powerManager == null) return;
        // A missing distributor leaves _valve null through the null-conditional, and Find also
        // gives null when no valve's machine matches.
        SceneServiceLocator.Instance.TryGetServiceLocatorComponent(out PowerDistributor powerDistributor, false, true);
        _valve = powerDistributor?.Valves.Find(valve => valve.Machine != null && valve.Machine.GetItemData() == Machine);
    }

    public override bool CompareActionStatData(AActionStatData data = null)
    {
        // This runs the same threshold test as TryCompleteTask but ignores the data passed in and
        // changes no state, so it only reports whether the valve meets the target right now.
        if (_valve == null) return false;
        float currentValue = _valve.Controller.Value.NormalizedValue() * 100;
        bool comaprisonValue = false;
        if (Comparison == ComparisonType.IsGreaterOrEqual || Comparison == ComparisonType.IsGreater)
            comaprisonValue = currentValue >= _amount - 0.5f;
        else if (Comparison == ComparisonType.IsLessOrEqual || Comparison == ComparisonType.IsLess)
            comaprisonValue = currentValue <= _amount + 0.5f;
        else if (Comparison == ComparisonType.IsEqual)
            comaprisonValue = currentValue == _amount;

        return comaprisonValue;
    }
    
    public override string GetCounter()
    {
        if (!_showCounter) return "";
        // Both values are rounded to whole numbers: a count of 49.6 against 50 shows (50%/50%).
        return $"({_count:0}%/{_amount:0}%)";
    }

    public override ASaveQuestTask GetQuestTaskSaveData()
    {
        return new SaveQuestTaskGroupValue
        (
            new List<ASaveQuestTask>
            {
                new SaveQuestTaskBoolValue(_complete),
                new SaveQuestTaskFloatValue(_count)
            }
        );
    }
    
}
