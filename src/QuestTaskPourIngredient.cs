/*
 * A quest task that counts pours of a configured ingredient into a configured fillable item and
 * completes once the count reaches the target amount. Each matching action stat raises the count
 * by one in CompareActionStatData, which also updates the completion flag. TryCompleteTask then
 * sets IsCompleted from that flag. Both the flag and the count are saved as a group, and
 * Initialize reads them back by value type, so their order in the group does not matter.
 */
using System;
using System.Collections.Generic;
using Sirenix.OdinInspector;
using UnityEngine;

[CreateAssetMenu(fileName = "QuestTask PourIngredient", menuName = "ScriptableObjects/Quests/Tasks/Pour Ingredient")]
public class QuestTaskPourIngredient : AQuestTask
{
    [SerializeField] private IngredientType _ingredientTypes;
    [SerializeField] private ChocolateType _chocolateType;
    [SerializeField] private ItemData _fillableItem;
    [SerializeField] private int _amount = 1;

    [SerializeField] private bool _showCounter = false;

    private bool _isChocolate { get { return _ingredientTypes == IngredientType.Chocolate; } }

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
        if (actionStat == null) return false;

        if (actionStat.Guid == _usedActionStat.Guid)
        {
            // CompareActionStatData returns false until the target is reached, so every pour
            // before that exits here, even though the count still rises on each of those calls.
            if (!CompareActionStatData(actionStat.Data)) return false;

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
        // The save must be a SaveQuestTaskGroupValue, since the cast throws otherwise; entries of
        // any other value type are ignored.
        foreach (var task in ((SaveQuestTaskGroupValue)saveQuestTask).Value)
        {
            if (task is SaveQuestTaskBoolValue)
            {
                _complete = ((SaveQuestTaskBoolValue)task).Value;
                IsCompleted = _complete;
            }
            else if (task is SaveQuestTaskIntValue)
                _count = ((SaveQuestTaskIntValue)task).Value;
        }
    }

    public override bool CompareActionStatData(AActionStatData data = null)
    {
        if (data is not IngredientTypeActionStatData ingredientTypeData) return false;

        if (_fillableItem.Guid != ingredientTypeData.ItemDataGuid) return false;

        if (_ingredientTypes != ingredientTypeData.IngredientType) return false;

        // The chocolate kind is checked only for chocolate pours, and None in the task accepts any
        // kind.
        if (_isChocolate)
            if (_chocolateType != ChocolateType.None &&
                _chocolateType != ingredientTypeData.ChocolateType) return false;

        // Each matching pour adds one, whatever amount was poured: with an amount of 3, the third
        // pour completes the task.
        _count++;
        _complete = _count >= _amount;

        InvokeOnTaskProgress();
            
        return _complete;
    }

    public override string GetCounter()
    {
        if (!_showCounter) return "";
        // The counter is labelled in grams, for example (2g/5g).
        return $"({_count}g/{_amount}g)";
    }

    public override ASaveQuestTask GetQuestTaskSaveData()
    {
        return new SaveQuestTaskGroupValue
        (
            new List<ASaveQuestTask>
            {
                new SaveQuestTaskBoolValue(_complete),
                new SaveQuestTaskIntValue(_count)
            }
        );
    }
}
