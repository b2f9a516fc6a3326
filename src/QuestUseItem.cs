/*
 * A quest task that completes when an action stat under the used Guid carries the Guid of the
 * configured item data. The Guid comparison happens inline in TryCompleteTask rather than in
 * CompareActionStatData. Only the completion flag is saved and restored.
 */
using System;
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.Events;

[CreateAssetMenu(fileName = "QuestTask Use item", menuName = "ScriptableObjects/Quests/Tasks/Use item")]
public class QuestUseItem : AQuestTask
{
    [SerializeField] private ItemData _itemData;
    
    private bool _itemBought = false;

    public override void ForceCompleteTask()
    {
        _itemBought = true;
        
        InvokeOnTaskProgress();

        base.ForceCompleteTask();
    }

    public override bool TryCompleteTask(ActionStat actionStat = null)
    {
        // The stat is tested through its bool conversion before its Guid is read, so a missing
        // stat just returns the current IsCompleted.
        if (actionStat && actionStat.Guid == _usedActionStat.Guid)
        {
            var itemData = actionStat.Data as ItemDataActionStatData;
            // A stat with no item Guid returns false here, even if the task is already completed.
            if (string.IsNullOrEmpty(itemData.ItemDataGuid)) return false;

            if (itemData.ItemDataGuid == _itemData.Guid)
            {
                ClearOnTaskProgress();
            
                _itemBought = true;
                IsCompleted = true;
            }
        }
        return IsCompleted;
    }
    
    public override void Initialize(ASaveQuestTask saveQuestTask)
    {
        _itemBought = ((SaveQuestTaskBoolValue)saveQuestTask).Value;
        IsCompleted = _itemBought;
    }
    
    public override ASaveQuestTask GetQuestTaskSaveData()
    {
        return new SaveQuestTaskBoolValue(_itemBought);
    }
}
