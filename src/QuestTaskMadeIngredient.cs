/*
 * A quest task that completes when an ingredient of the configured type, and optionally of a
 * chosen chocolate kind, is reported with an amount at or above the target. TryCompleteTask
 * filters action stats by the used stat's Guid. CompareActionStatData then matches the data,
 * copies its amount into the counter and sets the completion flag. TryCompleteTask turns that flag
 * into IsCompleted. Only the completion flag is saved; Initialize does not restore the count.
 */
using System;
using System.Linq;
using Sirenix.OdinInspector;
using UnityEngine;

[CreateAssetMenu(fileName = "Tasks Made Ingredient", menuName = "ScriptableObjects/Quests/Tasks/Made Ingredient")]
public class QuestTaskMadeIngredient : AQuestTask
{
    [SerializeField] private IngredientType _ingredient;
    [SerializeField] private ChocolateType _chocolateType;

    [SerializeField] private int _amount = 1;
    
    private bool _showCounter = false;

    private bool _isChocolate { get { return _ingredient == IngredientType.Chocolate; } }

    private bool _complete;
    private int _count;

    public override void ForceCompleteTask()
    {
        // Setting both the flag and the count first means listeners notified below read a full
        // counter, for example 3/3 for an amount of 3.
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
            // A matching Guid with non-matching data returns false at once, while matching data
            // that leaves the amount short returns the current IsCompleted.
            if (!CompareActionStatData(actionStat.Data)) return false;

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
        if (data is not IngredientParametersActionStatData ingredientData) return false;

        if (ingredientData.IngredientParameters.Type != _ingredient) return false;

        // The chocolate kind is read from the first parameter of type ChocolateType, and None in
        // the task accepts any kind.
        if (_chocolateType != ChocolateType.None)
            if ((ChocolateType)ingredientData.IngredientParameters.Parameters.FirstOrDefault(parameter => parameter.Type == ParameterType.ChocolateType).GetValue() != _chocolateType) return false;

        // The count is replaced, not added to: a report of 2 against an amount of 3 shows 2/3 and
        // stays open, and a later report of 4 completes it.
        _count = ingredientData.IngredientParameters.Amount.Value;
        _complete = _count >= _amount;

        InvokeOnTaskProgress();
            
        return true;
    }

    public override void Initialize(ASaveQuestTask saveQuestTask)
    {
        // The save must be a SaveQuestTaskBoolValue, because the cast throws for any other type.
        _complete = ((SaveQuestTaskBoolValue)saveQuestTask).Value;
        IsCompleted = _complete;
    }

    public override string GetCounter()
    {
        if (!_showCounter) return "";
        return $"({_count}/{_amount})";
    }

    public override ASaveQuestTask GetQuestTaskSaveData()
    {
        return new SaveQuestTaskBoolValue(_complete);
    }
}
